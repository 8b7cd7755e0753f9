// Stand-in for the host program's parameter runs (VirtualLabAPI.Core.ParameterRuns): the results of a run, kept in
// a result matrix by detector name and parameter set.
using System.Collections.Generic;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.UI.ResultVisualization;

namespace VirtualLabAPI.Core.ParameterRuns
{
    /// <summary>The result of one detector for one parameter set.</summary>
    public class ParameterRunResult
    {
        public ParameterRunResult(DetectorResultObject detectorResult)
        {
            DetectorResult = detectorResult;
            object data = detectorResult.Data;
            ActualParameterRunResult = data is ComplexAmplitude ca ? new ComplexAmplitudeView(ca)
                                     : data is HarmonicFieldsSet hfs ? (object)new HarmonicFieldsSetView(hfs) : data;
        }

        public DetectorResultObject DetectorResult { get; }

        /// <summary>The result as shown: a view of a field document, or the detector's data.</summary>
        public object ActualParameterRunResult { get; }
    }

    /// <summary>Results by detector name and parameter set.</summary>
    public class ParameterRunResultMatrix
    {
        readonly Dictionary<string, ParameterRunResult[]> _results = new Dictionary<string, ParameterRunResult[]>();
        readonly int _numberOfParameterSets;

        public ParameterRunResultMatrix(int numberOfParameterSets) { _numberOfParameterSets = numberOfParameterSets; }

        /// <summary>Detector names in the order they first gave a result.</summary>
        public List<string> NameOfResults { get; } = new List<string>();

        /// <summary>One entry per parameter set (null where the set gave no result); null for an unknown name.</summary>
        public ParameterRunResult[] GetAllResultsOfDetector(string name)
        {
            return name != null && _results.TryGetValue(name, out ParameterRunResult[] r) ? r : null;
        }

        public void SetResult(string name, int parameterSetIndex, ParameterRunResult result)
        {
            if (!_results.ContainsKey(name))
            {
                _results[name] = new ParameterRunResult[_numberOfParameterSets];
                NameOfResults.Add(name);
            }
            _results[name][parameterSetIndex] = result;
        }
    }

    /// <summary>A run of an optical setup over sets of values of its parameters.</summary>
    public class ParameterRun
    {
        /// <summary>Null until the run has results.</summary>
        public ParameterRunResultMatrix ResultMatrix { get; set; }
    }
}
