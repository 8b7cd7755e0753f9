using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using VirtualLab.Programming;

using VirtualLabAPI.Core;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.ParameterExtraction;
using VirtualLabAPI.Core.ParameterRuns;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.Core.Propagation;
using VirtualLabAPI.Core.BasicFunctions;
using VirtualLabAPI.UI;
using VirtualLabAPI.UI.ResultVisualization;
using VirtualLabAPI.UI.BasicUI;
using Wyrowski.Infrastructure.Support;
using GUI = VirtualLab.Programming.VL_GUI;

namespace VirtualLab.Programming
{
    /// <summary>
    /// Simplifications for Open Source Programming in VirtualLab Fusion.
    /// </summary>
    public static class VL_OpticalSetups
    {
        #region Changing Light Path Configurations

        /// <summary>
        /// Returns every varied parameter whose upper-cased name contains all word groups of
        /// filterString; the parameter name is stored in Comment so SetParameterValue can find it
        /// again.
        /// </summary>
        public static List<PhysicalValue> GetParameterValues(this Lightpath opticalSetup, string filterString)
        {
            var variedParameters = ParameterExtractionSupport.GetVaryParameterDataFromLightPath(opticalSetup).ToList();
            var filterStrings = filterString.ToUpperInvariant().SplitIntoWordGroups();
            return variedParameters.Where(parameter =>
            {
                string parameterName = parameter.ParameterInfo.Name.ToUpperInvariant();
                // The parameter name and the filter words are both upper-cased, so the match is
                // case-insensitive.
                return filterStrings.All(item => parameterName.Contains(item));
            }).Select(parameter =>
            {
                return new PhysicalValue(value: parameter.CurrentValue, property: parameter.ParameterInfo.PhysicalProperty, comment: parameter.ParameterInfo.Name);
            }).ToList();
        }

        /// <summary>
        /// The parameter is identified by an exact, case-sensitive match of valueToSet.Comment, so
        /// values returned by GetParameterValues can be written back unchanged.
        /// </summary>
        public static void SetParameterValue(this Lightpath opticalSetup, PhysicalValue valueToSet)
        {
            var variedParameters = ParameterExtractionSupport.GetVaryParameterDataFromLightPath(opticalSetup).ToList();
            var matchingParameters = variedParameters.Where(parameter => parameter.ParameterInfo.Name == valueToSet.Comment).ToList();
            // Exactly one match is required; zero or several matches throw before the light path
            // is changed.
            if (matchingParameters.Count == 0)
                throw new ArgumentException("Comment of given value matches no parameter of the Optical Setup.");
            if (matchingParameters.Count > 1)
                throw new ArgumentException("Comment of given value matches more than one parameter of the Optical Setup.");
            // The setup is passed by ref, but only the local copy of the reference is affected, so
            // a reassignment is not seen by the caller.
            ParameterExtractionSupport.SetParametersToLightPath(ref opticalSetup, new List<PhysicalValue>() { valueToSet }, matchingParameters);
        }

        #endregion

        #region Analyzing Parameter Run Data

        /// <summary>
        /// List all detector names that had results.
        /// </summary>
        /// <param name="parameterRun">Parameter run</param>
        /// <returns>List of all result names</returns>
        public static List<string> GetAllResultNames(this ParameterRun parameterRun)
        {
            // Get parameter run result matrix.
            if (parameterRun.ResultMatrix == null)
                throw new ArgumentException("Parameter Run contains no results.");
            ParameterRunResultMatrix resultMatrix = parameterRun.ResultMatrix;

            // Get all detector names that contain results.
            List<string> resultNames = new List<string>();
            // Names already in "detector || sub-detector" form are kept as they are, so they are
            // not split a second time.
            foreach (string name in resultMatrix.NameOfResults)
            {
                // Append sub-detector result names directly.
                if (name.Contains(" || "))
                {
                    resultNames.Add(name);
                    continue;
                }

                // Get the sub-detector names of detectors with physical values as results and append those combined names, if any.
                // Otherwise append the detector name itself.
                DetectorResultObject detector = resultMatrix.GetAllResultsOfDetector(name)[0].DetectorResult;
                List<PhysicalValueBase> pvs = null;
                if (detector.Data is List<PhysicalValueBase>)
                    pvs = (List<PhysicalValueBase>)detector.Data;
                else if (detector.Data is List<PhysicalValue>)
                    pvs = ((List<PhysicalValue>)detector.Data).Cast<PhysicalValueBase>().ToList();
                else
                    resultNames.Add(name);
                if (pvs != null)
                    foreach (PhysicalValueBase pv in pvs)
                        resultNames.Add(name + " || " + pv.Comment);
            }
            return resultNames;
        }

        /// <summary>
        /// Return physical values computed by an arbitrary detector or sub-detector. 
        /// <para>NOTE: Arbitrary sub-detectors can only be chosen if all detectors that lie directly upstream of the sub-detector in the Optical Setup are of the class Detector Retrieve Physical Values.</para> 
        /// <para>Non-matching parameter run results will yield null entries in the return list of physical values, ordered same as the parameter sets’ indices of the parameter run.</para>  
        /// </summary>
        /// <param name="parameterRun">Parameter run</param>
        /// <param name="partialDetectorName">Detector name, or a portion of it. Wildcards are automatically added, i.e. it will check each detector name containing the given name.</param>
        /// <param name="partialSubDetectorName">Sub-detector name, or a portion of it. Omit if a detector name is given that only matches a single detector.</param>
        /// <param name="searchVariedParametersFirst">Whether to ignore matches with the names of the “Varied Parameters” detector first (default: false).</param>
        /// <returns>List of physical values ordered same as parameter sets of the parameter run. Entries are set to null, if the respective parameter set did not match the given document type.</returns>
        public static List<PhysicalValueBase> GetPhysicalValueResults(this ParameterRun parameterRun, string partialDetectorName, string partialSubDetectorName, bool searchVariedParametersFirst = false)
        {
            // Get parameter run result matrix.
            if (parameterRun.ResultMatrix == null)
                throw new ArgumentException("Parameter Run contains no results.");
            // Both search strings are upper-cased once here, so all later matching is
            // case-insensitive and the recursive calls receive the already upper-cased values.
            partialDetectorName = partialDetectorName.ToUpperInvariant();
            partialSubDetectorName = partialSubDetectorName.ToUpperInvariant();
            ParameterRunResultMatrix resultMatrix = parameterRun.ResultMatrix;

            // Get results of given detector.
            ParameterRunResult[] selectedResults = null;
            foreach (string name in resultMatrix.NameOfResults)
                if (name.ToUpperInvariant().Contains(partialDetectorName))
                    if (searchVariedParametersFirst || ((!name.Equals("Varied Parameters")) && (!name.Equals("Coupled Parameters"))))
                    {
                        selectedResults = resultMatrix.GetAllResultsOfDetector(name);
                        // Only the first matching detector name is used, even if later names also
                        // contain the search text.
                        break;
                    }
            if ((selectedResults == null) || (!selectedResults.Any()))
            {
                string detectorNameToEnter = "“*" + partialDetectorName + "*" + partialSubDetectorName + "*”";
                if (selectedResults == null)
                {
                    // Every failure on the first pass retries exactly once with
                    // searchVariedParametersFirst set; the second pass throws instead, so the
                    // recursion ends.
                    if (!searchVariedParametersFirst)
                        return GetPhysicalValueResults(parameterRun, partialDetectorName, partialSubDetectorName, searchVariedParametersFirst: true);
                    else
                        throw new ArgumentException("Detector matching " + detectorNameToEnter + " could not be found.");
                }
                else if (selectedResults.Length == 0)
                    if (!searchVariedParametersFirst)
                        return GetPhysicalValueResults(parameterRun, partialDetectorName, partialSubDetectorName, searchVariedParametersFirst: true);
                    else
                        throw new ArgumentException("No results for detector matching " + detectorNameToEnter + ".");
            }

            // Get chosen result of detector.
            List<PhysicalValueBase> allResults = new List<PhysicalValueBase>();

            // Need to cast ToList<PhysicalValueBase>() be cause of .ToList() limitations, see https://stackoverflow.com/a/10710228.
            List<PhysicalValueBase> results = null;
            ParameterRunResult firstResult = selectedResults.FirstOrDefault(result => result?.DetectorResult?.Data != null);
            if (firstResult?.DetectorResult.Data is List<PhysicalValueBase>)
                results = (List<PhysicalValueBase>)(firstResult.DetectorResult.Data);
            else if (firstResult?.DetectorResult.Data is List<PhysicalValue>)
                results = ((List<PhysicalValue>)(firstResult.DetectorResult.Data)).Cast<PhysicalValueBase>().ToList();
            else
            {
                if (!searchVariedParametersFirst)
                    return GetPhysicalValueResults(parameterRun, partialDetectorName, partialSubDetectorName, searchVariedParametersFirst: true);
                else
                    throw new ArgumentException("Given detector does not yield physical values.");
            }
            List<string> comments = results.ConvertAll(x => x.Comment).ToList();
            // The sub-detector index is found in the list of the first parameter set with a result
            // and applied to all sets, so every set must list its sub-detectors in the same order.
            int subDetectorIndex = comments.FindIndex(x => x.ToUpperInvariant().Contains(partialSubDetectorName));
            if (subDetectorIndex == -1)
                if (!searchVariedParametersFirst)
                    return GetPhysicalValueResults(parameterRun, partialDetectorName, partialSubDetectorName, searchVariedParametersFirst: true);
                else
                    throw new ArgumentException(
                        "A sub-detector containing “" + partialSubDetectorName + "” could not be found in the sub-detectors of the specified detector (" +
                        comments.ListToString(andOr: "and") + ")."
                        );
            for (int j = 0; j < selectedResults.Length; j++)
            {
                // The data is read through the non-generic IList so that both List<PhysicalValue>
                // and List<PhysicalValueBase> can be indexed; a failed set without the entry gives null.
                var data = selectedResults[j]?.DetectorResult?.Data as System.Collections.IList;
                var res = data != null && subDetectorIndex < data.Count ? data[subDetectorIndex] : null;
                if (res != null)
                    allResults.Add((PhysicalValueBase)res);
                else
                    allResults.Add(null);
            }
            return allResults;
        }

        /// <summary>
        /// Return document type results of a detector whose class is linked by an Optical Setup to that of some corresponding detector which has a condition that depends on its results defined.
        /// </summary>
        /// <typeparam name="T">Type of documents. Supported: ComplexAmplitude, HarmonicFieldsSet.</typeparam>
        /// <param name="parameterRun">Parameter run results, to search for by their class names.</param>
        /// <param name="areNullEntries">Tells whether there are any <c>null</c> entries in the return list.</param>
        /// <param name="partialDetectorName">Detector name, or a portion of it. Wildcards are automatically added, i.e. it will check each detector name containing the given name.</param>
        /// <param name="partialSubDetectorName">Sub-detector name, or a portion of it. Omit if a detector name is given that only matches a single detector. If left empty, the result for the main detector is looked up instead.</param>
        /// <returns>List of documents ordered same as parameter sets of the parameter run. Entries are set to null, if the parameter set did not contain a document of type T.</returns>
        public static List<T> GetDocumentResults<T>(this ParameterRun parameterRun, out bool areNullEntries, string partialDetectorName, string partialSubDetectorName = "") where T : class, IDocument
        {
            // Get parameter run result matrix.
            if (parameterRun.ResultMatrix == null)
                throw new ArgumentException("Parameter Run contains no results.");
            partialDetectorName = partialDetectorName.ToUpperInvariant();
            partialSubDetectorName = partialSubDetectorName.ToUpperInvariant();
            ParameterRunResultMatrix resultMatrix = parameterRun.ResultMatrix;

            // Search for corresponding result name in the parameter run by its detector type radical.
            string foundResultName;
            // An empty sub-detector name matches any result name containing the detector text,
            // including combined "||" names.
            if (partialSubDetectorName == "")
                foundResultName = resultMatrix.NameOfResults.Find(delegate (string id)
                {
                    return id.ToUpperInvariant().Contains(partialDetectorName);
                });
            else
                foundResultName = resultMatrix.NameOfResults.Find(delegate (string id)
                {
                    string[] pair = id.Split(new string[] { " || " }, StringSplitOptions.None);
                    // Splitting on " || " gives the detector part first and the sub-detector part
                    // second; names without the separator never match here.
                    return pair.Length > 1 && pair[0].ToUpperInvariant().Contains(partialDetectorName) && pair[1].ToUpperInvariant().Contains(partialSubDetectorName);
                });

            // Get results of given detector.
            ParameterRunResult[] selectedResults = resultMatrix.GetAllResultsOfDetector(foundResultName);
            if ((selectedResults == null) || (!selectedResults.Any()))
            {
                string detectorNameToEnter = string.IsNullOrEmpty(partialSubDetectorName) ? "“*" + partialDetectorName + "*”" : "“*" + partialDetectorName + "*" + partialSubDetectorName + "*”";
                // If no name matches, Find returns null and GetAllResultsOfDetector is called with
                // null, which comes before this check.
                if (selectedResults == null)
                    throw new ArgumentException("Detector matching " + detectorNameToEnter + " could not be found.");
                else if (selectedResults.Length == 0)
                    throw new ArgumentException("No results for detector matching " + detectorNameToEnter + ".");
            }

            // Extract documents from results.
            bool localAreNullEntries = false;
            List<T> returnList = (from result in selectedResults
                                  select (result == null) ? (localAreNullEntries = true) ? default(T) : default(T) :
                                  (result.ActualParameterRunResult is HarmonicFieldsSetView) ? ((HarmonicFieldsSetView)result.ActualParameterRunResult).HarmonicFieldsSet as T :
                                  (result.ActualParameterRunResult is ComplexAmplitudeView) ? ((ComplexAmplitudeView)result.ActualParameterRunResult).ComplexAmplitude as T :
                                  result.ActualParameterRunResult as T).ToList();
            // The flag is copied after ToList has run the query, because the query is deferred and
            // only assigns the local variable while it is enumerated. Entries that fail the cast to T
            // are null too, so they set the flag as well.
            areNullEntries = localAreNullEntries || returnList.Contains(null);
            return returnList;
        }

        #endregion
    }
}
