// Stand-in for the host program's parameter runs (VirtualLabAPI.Core.ParameterRuns): each parameter set is written
// into a copy of the optical setup, the detectors (a function of the setup) are evaluated, and their results are
// kept in a result matrix by detector name and parameter set, together with the "Varied Parameters" of each set.
using System;
using System.Collections.Generic;
using System.Linq;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.ParameterExtraction;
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
        public ParameterRun(Lightpath opticalSetup, List<string> parameterNames, List<List<double>> parameterSets)
        {
            OpticalSetup = opticalSetup;
            ParameterNames = parameterNames;
            ParameterSets = parameterSets;
        }

        public Lightpath OpticalSetup { get; }
        public List<string> ParameterNames { get; }
        public List<List<double>> ParameterSets { get; }

        /// <summary>Null until <see cref="Run"/> has been called.</summary>
        public ParameterRunResultMatrix ResultMatrix { get; private set; }

        /// <summary>Evaluates the detectors for every parameter set.</summary>
        public void Run(Func<Lightpath, Dictionary<string, DetectorResultObject>> detectors)
        {
            var matrix = new ParameterRunResultMatrix(ParameterSets.Count);
            for (int s = 0; s < ParameterSets.Count; s++)
            {
                Lightpath setup = (Lightpath)OpticalSetup.Clone();
                List<VaryParameterData> all = ParameterExtractionSupport.GetVaryParameterDataFromLightPath(setup).ToList();
                var parameters = ParameterNames.Select(n => all.First(p => p.ParameterInfo.Name == n)).ToList();
                var values = parameters.Select((p, i) => new PhysicalValue(ParameterSets[s][i], p.ParameterInfo.PhysicalProperty, p.ParameterInfo.Name)).ToList();
                ParameterExtractionSupport.SetParametersToLightPath(ref setup, values, parameters);
                matrix.SetResult("Varied Parameters", s, new ParameterRunResult(new DetectorResultObject(values, "Varied Parameters")));
                foreach (var result in detectors(setup))
                    if (result.Value != null)
                        matrix.SetResult(result.Key, s, new ParameterRunResult(result.Value));
            }
            ResultMatrix = matrix;
        }
    }
}
