using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using VirtualLabAPI.Core;
using VirtualLabAPI.Core.BasicFunctions;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.Functions;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;


namespace VirtualLab.Programming
{
    /// <summary>
    /// This class provides functions to evaluate the detectors of VirtualLab Fusion.
    /// </summary>
    public static class VL_Detectors
    {
        #region detectors beam parameters and centroid

        /// <summary>
        /// This function calculates all beam parameters from a given field representation.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The function sets up and uses an instance of <see cref="BeamParametersEvaluation"/>.
        /// </para>
        /// </remarks>
        /// <param name="field">Field representation from which the parameters are to be calculated.</param>
        /// <param name="evaluateEy"> If <see langword="true" />, the E<sub>y</sub> component is evaluated instead of E<sub>x</sub>.</param>
        /// <param name="relativeToCentroid"> Specifies whether to calculate parameters relative to the centroid position of the field.</param>
        /// <param name="relativeToPrincipalAxes"> Specifies whether to calculate parameters relative to the principal axes of the field.</param>
        /// <param name="refineToSphericalPhase"> Specifies whether the spherical phase is subtracter before evaluating the beam parameters.</param>
        /// <param name="clippingThreshold"> Threshold for selecting the region relative to the maximum intensity that is used for beam evaluation.</param>
        /// <param name="beamParametersToEvaluate">Specifies the parameters to evaluate. If none are specified, all parameters are evaluated.</param>
        /// <returns> a List containing the beam parameters.</returns>
        public static List<PhysicalValue> BeamParameters(ComplexAmplitude field, bool evaluateEy = false, bool relativeToCentroid = true, bool relativeToPrincipalAxes = false,
            bool refineToSphericalPhase = false, double clippingThreshold = 1e-5, params BeamParametersSelection[] beamParametersToEvaluate)
        {
            VL_Fields.CheckData(field, nameof(BeamParameters), "input field");

            BeamParametersEvaluation beamParameters = new BeamParametersEvaluation
            {
                UsedIn = SpreadSheetObjectUsedIn.Programming,
                EvaluateEy = evaluateEy,
                ShiftInCentroid = relativeToCentroid,
                RotateInPrincipalAxis = relativeToPrincipalAxes,
                InterpolateSphericalPhase = refineToSphericalPhase,
                ClippingThreshold = clippingThreshold
            };

            // An empty params array means every parameter is evaluated. A non-empty array first
            // clears every flag, so that only the listed parameters remain selected.
            if (beamParametersToEvaluate.Length == 0)
            {
                for (int i = 0;i < beamParameters.BeamParametersSelected.Length;i++)
                {
                    beamParameters.BeamParametersSelected[i] = true;
                }
            }
            else
            {
                for (int i = 0; i < beamParameters.BeamParametersSelected.Length; i++)
                {
                    beamParameters.BeamParametersSelected[i] = false;
                }

                for (int i = 0; i < beamParametersToEvaluate.Length; i++)
                {
                    // Each selection value is cast to its integer and used directly as an index
                    // into BeamParametersSelected, so the enum's integer values must match the
                    // order of that array. A value outside its length throws
                    // IndexOutOfRangeException. Duplicate entries just set the same flag again.
                    beamParameters.BeamParametersSelected[(int)beamParametersToEvaluate[i]] = true;
                }
            }

            beamParameters.Apply(field);

            // The result data is cast directly to a list of physical values. Any other result type
            // throws InvalidCastException.
            return (List<PhysicalValue>)beamParameters.Result.Data;
        }

        /// <summary>
        /// This function calculates the centroid positions of the components of the data array.
        /// </summary>
        /// <param name="dataArray">Dataset used to calculate the centroid positions.</param>
        /// <returns> a List containing the centroid coordinates: twice the number of components to evaluate, since the dataset is a two dimensional array.</returns>
        /// <remarks>
        /// <para>
        /// The function uses <see cref="ComplexFieldEvaluation.GetCenterOfFieldValues"/>.
        /// </para>
        /// </remarks>
        public static List<PhysicalValue> Centroid(DataArray2D dataArray)
        {
            List<PhysicalValue> centroid = new List<PhysicalValue>();

            // Two values are added per data component, X first and then Y. The list therefore has
            // twice as many entries as there are components, stored in component order.
            for (int i = 0; i < dataArray.DimensionalityOfData; i++)
            {
                VirtualLabAPI.Core.Numerics.ComplexField dataRead = dataArray.Data[i];
                string dataComponentName = dataArray.CommentsOfDataEntries[i];

                VectorD result = ComplexFieldEvaluation.GetCenterOfFieldValues(dataRead);

                // The centroid comes back in pixel indices and is converted to physical
                // coordinates. Example: first point -1e-3, index 50, spacing 2e-5 gives -1e-3 +
                // 50*2e-5 = 0 in the x-coordinate's physical unit.
                double xPosition = (dataArray.CoordinateOfFirstDataPoint_X + result.X * dataArray.SamplingDistance_X);

                centroid.Add(new PhysicalValue(xPosition,
                                               dataArray.PhysicalPropertyOf_X_Coordinates,
                                               "Centroid X for “" + dataComponentName + "”"));

                double yPosition = (dataArray.CoordinateOfFirstDataPoint_Y + result.Y * dataArray.SamplingDistance_Y);

                centroid.Add(new PhysicalValue(yPosition,
                                               dataArray.PhysicalPropertyOf_Y_Coordinates,
                                               "Centroid Y for “" + dataComponentName + "”"));
            }

            return centroid;
        }
        #endregion

        #region detectors standard merit functions

        /// <summary>
        /// This evaluation function calculates the window efficiency of a diffractive optical system.
        /// </summary>
        /// <param name="field">Field representation from which the window efficiency is to be calculated.</param>
        /// <param name="referenceField">Field representation that is used as reference field to calculate the window efficiency.</param>
        /// <param name="evaluateEy">If <see langword="true" />,  the E<sub>y</sub> component is evaluated instead of E<sub>x</sub> .</param>
        /// <param name="evaluationRegion">Specifies the evaluation region of type <see cref="ComplexAmplitude"/> (which has to have complex amplitude type of Signal) or <see cref="SampledRegion1D"/> or <see cref="SampledRegion2D"/>.
        /// Only Region1D, resp. Region2D is used to evaluate the field. Since the sampling in the evaluation region can be arbitrary,
        /// the data is interpolated appropriately. If it is <see langword="null"/>, the rectangular region around the nonzero field region in the input field is evaluated.</param>
        /// <param name="incidentField">Optional parameter.
        /// Is the field that enters the optical system being under investigation.
        /// It is used to scale the calculated window efficiency with respect to this field.
        /// </param>
        public static PhysicalValue WindowEfficiency(ComplexAmplitude field, ComplexAmplitude referenceField,
                                                                bool evaluateEy = false, ComplexAmplitude evaluationRegion = null,
                                                                ComplexAmplitude incidentField = null)
        {
            // The field's own IsOneD chooses between a 1D and a 2D region. Because field.Field is
            // read here, before any data check, a null field fails at this point rather than in
            // CheckData.
            return WindowEfficiency(field, referenceField, evaluateEy,
                                    convertComplexAmplitudeToRegion(evaluationRegion, field.Field.IsOneD),
                                    incidentField);
        }

        /// <summary>
        /// This evaluation function calculates the window efficiency of a diffractive optical system.
        /// </summary>
        /// <param name="field">Field representation from which the window efficiency is to be calculated.</param>
        /// <param name="referenceField">Field representation that is used as reference field to calculate the window efficiency.</param>
        /// <param name="evaluateEy">If <see langword="true" />,  the E<sub>y</sub> component is evaluated instead of E<sub>x</sub> .</param>
        /// <param name="evaluationRegion">Specifies the evaluation region of type <see cref="ComplexAmplitude"/> (which has to have complex amplitude type of Signal) or <see cref="SampledRegion1D"/> or <see cref="SampledRegion2D"/>.
        /// Only Region1D, resp. Region2D is used to evaluate the field. Since the sampling in the evaluation region can be arbitrary,
        /// the data is interpolated appropriately. If it is <see langword="null"/>, the rectangular region around the nonzero field region in the input field is evaluated.</param>
        /// <param name="incidentField">Optional parameter.
        /// Is the field that enters the optical system being under investigation.
        /// It is used to scale the calculated window efficiency with respect to this field.
        /// </param>
        public static PhysicalValue WindowEfficiency(ComplexAmplitude field, ComplexAmplitude referenceField,
                                                                bool evaluateEy = false, IRegion1D2D evaluationRegion = null,
                                                                ComplexAmplitude incidentField = null)
        {
            return diffractiveOpticsMeritFunction(field, referenceField, meritFunctionToEvaluate: StandardMeritFunction.WindowEfficiency,
                                                        evaluateEy: evaluateEy, evaluationRegion: evaluationRegion,
                                                        incidentField: incidentField);
        }

        /// <summary>
        /// This evaluation function calculates the conversion efficiency of a diffractive optical system.
        /// </summary>
        /// <param name="field">Field representation from which the conversion efficiency is to be calculated.</param>
        /// <param name="referenceField">Field representation that is used as reference field to calculate the conversion efficiency.</param>
        /// <param name="evaluateEy">If <see langword="true" />,  the E<sub>y</sub> component is evaluated instead of E<sub>x</sub> .</param>
        /// <param name="evaluationRegion">Specifies the evaluation region of type <see cref="ComplexAmplitude"/> (which has to have complex amplitude type of Signal) or <see cref="SampledRegion1D"/> or <see cref="SampledRegion2D"/>.
        /// Only Region1D, resp. Region2D is used to evaluate the field. Since the sampling in the evaluation region can be arbitrary,
        /// the data is interpolated appropriately. If it is <see langword="null"/>, the rectangular region around the nonzero field region in the input field is evaluated.</param>
        /// <param name="incidentField">Optional parameter.
        /// Is the field that enters the optical system being under investigation.
        /// It is used to scale the calculated conversion efficiency with respect to this field.
        /// </param>
        public static PhysicalValue ConversionEfficiency(ComplexAmplitude field, ComplexAmplitude referenceField,
                                                                    bool evaluateEy = false, ComplexAmplitude evaluationRegion = null,
                                                                    ComplexAmplitude incidentField = null)
        {
            return ConversionEfficiency(field, referenceField, evaluateEy,
                                        convertComplexAmplitudeToRegion(evaluationRegion, field.Field.IsOneD),
                                        incidentField);
        }

        /// <summary>
        /// This evaluation function calculates the conversion efficiency of a diffractive optical system.
        /// </summary>
        /// <param name="field">Field representation from which the conversion efficiency is to be calculated.</param>
        /// <param name="referenceField">Field representation that is used as reference field to calculate the conversion efficiency.</param>
        /// <param name="evaluateEy">If <see langword="true" />,  the E<sub>y</sub> component is evaluated instead of E<sub>x</sub> .</param>
        /// <param name="evaluationRegion">Specifies the evaluation region of type <see cref="ComplexAmplitude"/> (which has to have complex amplitude type of Signal) or <see cref="SampledRegion1D"/> or <see cref="SampledRegion2D"/>.
        /// Only Region1D, resp. Region2D is used to evaluate the field. Since the sampling in the evaluation region can be arbitrary,
        /// the data is interpolated appropriately. If it is <see langword="null"/>, the rectangular region around the nonzero field region in the input field is evaluated.</param>
        /// <param name="incidentField">Optional parameter.
        /// Is the field that enters the optical system being under investigation.
        /// It is used to scale the calculated conversion efficiency with respect to this field.
        /// </param>
        public static PhysicalValue ConversionEfficiency(ComplexAmplitude field, ComplexAmplitude referenceField,
                                                                    bool evaluateEy = false, IRegion1D2D evaluationRegion = null,
                                                                    ComplexAmplitude incidentField = null)
        {
            return diffractiveOpticsMeritFunction(field, referenceField, meritFunctionToEvaluate: StandardMeritFunction.ConversionEfficiency,
                                                        evaluateEy: evaluateEy, evaluationRegion: evaluationRegion,
                                                        incidentField: incidentField);
        }

        ///<inheritdoc cref="SignalToNoiseRatio(ComplexAmplitude, ComplexAmplitude, bool, IRegion1D2D, bool, SignalType)" />
        ///
        /// <param name="evaluationRegion">Specifies the evaluation region of type <see cref="ComplexAmplitude"/> (which has to have complex amplitude type of Signal).
        /// If it is <see langword="null"/>, the rectangular region around the nonzero field region in the input field is evaluated.</param>
        public static PhysicalValue SignalToNoiseRatio(ComplexAmplitude field, ComplexAmplitude referenceField,
                                                                bool evaluateEy = false, ComplexAmplitude evaluationRegion = null,
                                                                bool allowScaleFreedom = true, SignalType signalType = SignalType.Amplitude)
        {
            return SignalToNoiseRatio(field, referenceField, evaluateEy,
                                        convertComplexAmplitudeToRegion(evaluationRegion, field.Field.IsOneD),
                                        allowScaleFreedom, signalType);
        }

        /// <summary>
        /// This evaluation function calculates the signal to noise ratio of a diffractive optical system.
        /// </summary>
        /// <param name="field">Field from which the signal to noise ratio is to be calculated.</param>
        /// <param name="referenceField">Field representation that is used as reference field to calculate the signal to noise ratio.</param>
        /// <param name="evaluateEy">If <see langword="true" />,  the E<sub>y</sub> component is evaluated instead of E<sub>x</sub> .</param>
        /// <param name="evaluationRegion">Specifies the evaluation region. Only Region1D, resp. Region2D is used to evaluate the field.
        /// Since the sampling in the evaluation region can be arbitrary, the data is interpolated appropriately. If it is <see langword="null"/>, the rectangular region around the nonzero field region in the input field is evaluated.
        /// </param>
        /// <param name="allowScaleFreedom">
        /// Specifies whether scale freedom of signal or reference data should be exploited directly - and therefore 
        /// not be regarded when quantity is to be evaluated.
        /// </param>
        /// <param name="signalType">With the signal type the kind of signal data is specified that is under investigation and on the base of which the quantity is to be calculated.</param>
        public static PhysicalValue SignalToNoiseRatio(ComplexAmplitude field, ComplexAmplitude referenceField,
                                                                bool evaluateEy = false, IRegion1D2D evaluationRegion = null,
                                                                bool allowScaleFreedom = true, SignalType signalType = SignalType.Amplitude)
        {
            return diffractiveOpticsMeritFunction(field, referenceField, StandardMeritFunction.SignalNoiseRatio,
                                                    evaluateEy: evaluateEy, evaluationRegion: evaluationRegion, allowScaleFreedom: allowScaleFreedom, signalType: signalType);
        }

        ///<inheritdoc cref="UniformityError(ComplexAmplitude, ComplexAmplitude, bool, IRegion1D2D, SignalType)" />
        public static PhysicalValue UniformityError(ComplexAmplitude field, ComplexAmplitude referenceField,
                                                            bool evaluateEy = false, ComplexAmplitude evaluationRegion = null,
                                                            SignalType signalType = SignalType.Amplitude)
        {
            return UniformityError(field, referenceField, evaluateEy,
                                    convertComplexAmplitudeToRegion(evaluationRegion, field.Field.IsOneD),
                                    signalType);
        }

        /// <summary>
        /// This evaluation function calculates the uniformity error of a diffractive optical system.
        /// </summary>
        /// <param name="field">Field from which the uniformity error is to be calculated.</param>
        /// <param name="referenceField">Field representation that is used as reference field to calculate the uniformity error.</param>
        /// <param name="evaluateEy">If <see langword="true" />,  the E<sub>y</sub> component is evaluated instead of E<sub>x</sub> .</param>
        /// <param name="evaluationRegion">Specifies the evaluation region. Only Region1D, resp. Region2D is used to evaluate the field.
        /// Since the sampling in the evaluation region can be arbitrary, the data is interpolated appropriately. If it is <see langword="null"/>, the rectangular region around the nonzero field region in the input field is evaluated.
        /// </param>
        /// <param name="signalType">With the signal type the kind of signal data is specified that is under investigation and on the base of which the quantity is to be calculated.</param>
        public static PhysicalValue UniformityError(ComplexAmplitude field, ComplexAmplitude referenceField,
                                                            bool evaluateEy = false, IRegion1D2D evaluationRegion = null,
                                                            SignalType signalType = SignalType.Amplitude)
        {
            return diffractiveOpticsMeritFunction(field, referenceField, StandardMeritFunction.UniformityError,
                                                    evaluateEy: evaluateEy, evaluationRegion: evaluationRegion, signalType: signalType);
        }

        /// <summary>
        /// This evaluation function calculates the uniformity error of the 1D/2D data. The data may be suffienctly described by the object
        /// <paramref name="dataArray"/> and the corresponding dataset <paramref name="subsetIndex "/>.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The occuring errors are converged into a uniformity error with respect to a reference data.
        /// NOTE: Field component selection is done by the data subset.
        /// </para>
        /// <para>
        /// The function uses <see cref="DataArrayEvaluation.UniformityError(DataArray2D, int, DataArray2D)"/>.
        /// </para>
        /// </remarks>
        /// <param name="dataArray">One of the dataset of a light distribution data cube which is under investigation.</param>        
        /// <param name="subsetIndex">A value 0 or 1 representing the fieldcomponent that shall be evaluated.</param>
        /// <param name="referenceData">Specifies the ideal field components that should be achieved.</param>
        /// <returns>The uniformity error.</returns>
        public static PhysicalValue UniformityError(DataArray2D dataArray, int subsetIndex, DataArray2D referenceData)
        {
            VL_Fields.CheckData(dataArray, nameof(UniformityError), "input data");
            VL_Fields.CheckData(referenceData, nameof(UniformityError), "reference data");

            List<PhysicalValue> result = DataArrayEvaluation.UniformityError(dataArray, subsetIndex, referenceData);

            // The uniformity error is picked out of the result list by searching for that text in
            // the comment. If no entry matches, Find returns null rather than throwing.
            return result.Find(physicalValue => physicalValue.Comment.Contains("Uniformity Error"));
        }

        ///<inheritdoc cref="MaximumRelativeIntensityOfStrayLight(ComplexAmplitude, IRegion1D2D, bool)"/>
        ///
        /// <param name="evaluationRegion">Specifies the evaluation region of type <see cref="ComplexAmplitude"/> (which has to have complex amplitude type of Signal) or <see cref="SampledRegion1D"/> or <see cref="SampledRegion2D"/>.
        /// Only Region1D, resp. Region2D is used to evaluate the field. Since the sampling in the evaluation region can be arbitrary,
        /// the data is interpolated appropriately.</param>
        public static PhysicalValue MaximumRelativeIntensityOfStrayLight(ComplexAmplitude field,
                                                                        ComplexAmplitude evaluationRegion,
                                                                        bool evaluateEy = false)
        {
            return MaximumRelativeIntensityOfStrayLight(field,
                                                        convertComplexAmplitudeToRegion(evaluationRegion, field.Field.IsOneD),
                                                        evaluateEy);
        }

        /// <summary>
        /// This evaluation function calculates the maximum relative intensity of stray light of a data array. 
        /// </summary>
        /// <param name="field">Field representation from which the maximum relative intensity of stray lights is to be calculated.</param>
        /// <param name="evaluationRegion">Specifies the evaluation region. Only Region1D, resp. Region2D is used to evaluate the field.
        /// Since the sampling in the evaluation region can be arbitrary, the data is interpolated appropriately.</param>
        /// <param name="evaluateEy">If <see langword="true" />,  the E<sub>y</sub> component is evaluated instead of E<sub>x</sub> .</param>
        public static PhysicalValue MaximumRelativeIntensityOfStrayLight(ComplexAmplitude field, IRegion1D2D evaluationRegion,
                                                                          bool evaluateEy = false)
        {
            // Stray light needs no separate reference, so the field itself is passed as both the
            // field and the reference. This also satisfies the reference-field check in the shared
            // routine.
            return diffractiveOpticsMeritFunction(field, field, meritFunctionToEvaluate: StandardMeritFunction.StrayLight,
                                                        evaluateEy: evaluateEy, evaluationRegion: evaluationRegion);
        }

        /// <summary>
        /// This function calculates the specified merit function.
        /// </summary>
        private static PhysicalValue diffractiveOpticsMeritFunction(ComplexAmplitude field, ComplexAmplitude referenceField, StandardMeritFunction meritFunctionToEvaluate,
            bool evaluateEy = false, IRegion1D2D evaluationRegion = null, bool allowScaleFreedom = true,
            SignalType signalType = SignalType.Amplitude, ComplexAmplitude incidentField = null)
        {
            VL_Fields.CheckData(field, EnumDescription.GetDescription(meritFunctionToEvaluate), "input field");
            VL_Fields.CheckData(referenceField, EnumDescription.GetDescription(meritFunctionToEvaluate), "reference field");

            StandardMeritFunctionsEvaluation standardMeritFunctions = new StandardMeritFunctionsEvaluation
            {
                UsedIn = SpreadSheetObjectUsedIn.Programming,
                EvaluateEy = evaluateEy
            };

            for (int j = 0; j < standardMeritFunctions.MeritFunctionSelection.Length; j++)
            {
                // Only the flag at the position equal to the enum's integer value is set; every
                // other flag is cleared. This relies on StandardMeritFunction values matching the
                // positions in MeritFunctionSelection. Because exactly one merit function is
                // selected, the result list holds it at index 0.
                standardMeritFunctions.MeritFunctionSelection[j] = ((int)meritFunctionToEvaluate == j);
            }
            standardMeritFunctions.SignalField = referenceField;

            // An explicit region switches to arbitrary-region mode. Without one, the region is
            // built from the field's nonzero area for the chosen component, so an Ey evaluation
            // uses the Ey extent.
            if (evaluationRegion != null)
            {
                standardMeritFunctions.EvaluationRegionMode = EvaluationRegionModeEnum.Arbitrary;
                standardMeritFunctions.SignalRegion = evaluationRegion;
            }
            else
            {
                standardMeritFunctions.EvaluationRegionMode = EvaluationRegionModeEnum.FromField;
                standardMeritFunctions.SignalRegion = ComplexAmplitudeOperations.EvaluationRegionFromField(field, evaluateEy);
            }

            // When an incident field is given, the efficiency is scaled relative to that field.
            // Without one, it is taken relative to the evaluated field alone. The flag is written
            // on both paths so the outcome never depends on the evaluation's default.
            if (incidentField != null)
            {
                standardMeritFunctions.EffRelatedToInputField = true;
                standardMeritFunctions.InputField = incidentField;
            }
            else
            {
                standardMeritFunctions.EffRelatedToInputField = false;
            }

            standardMeritFunctions.AllowScaleFreedom = allowScaleFreedom;
            standardMeritFunctions.SignalType = signalType;
            standardMeritFunctions.Apply(field);

            // Only the first entry is returned. This is correct because exactly one merit function
            // was selected above.
            return ((List<PhysicalValue>)standardMeritFunctions.Result.Data)[0];
        }
        #endregion

        #region detectors min, max and their position

        /// <summary>
        /// This function gets the minimum of the selected field quantity.
        /// </summary>
        /// <param name="field">The field of interest.</param>
        /// <param name="fieldQuantity">Field quantity that is to be evaluated.</param>
        /// <returns> the minimum of the selected field quantity.</returns>
        public static double Minimum(VirtualLabAPI.Core.Numerics.ComplexField field, FieldQuantity fieldQuantity)
        {
            VL_Fields.CheckData(field, nameof(Minimum), "input field");

            // A single call yields both extremes; only the minimum is kept here.
            ComplexFieldEvaluation.GetMinMaxValues(field, fieldQuantity, out double min, out double max);
            return min;
        }

        /// <summary>
        /// This function gets the maximum of the selected field quantity.
        /// </summary>
        /// <param name="field">The field of interest.</param>
        /// <param name="fieldQuantity">Field quantity that is to be evaluated.</param>
        /// <returns> the maximum of the selected field quantity.</returns>
        public static double Maximum(VirtualLabAPI.Core.Numerics.ComplexField field, FieldQuantity fieldQuantity)
        {
            VL_Fields.CheckData(field, nameof(Maximum), "input field");

            // A single call yields both extremes; only the maximum is kept here.
            ComplexFieldEvaluation.GetMinMaxValues(field, fieldQuantity, out double min, out double max);
            return max;
        }

        /// <summary>
        /// This function gets the minimum value of the selected field quantity and the corresponding position.
        /// </summary>
        /// <param name="field">Field representation from which the minimum is to be found</param>
        /// <param name="fieldQuantity">Field quantity that is to be evaluated.</param>
        /// <param name="position">The position of the minimum value. Position is returned as a <see cref="Vector"/></param>
        /// <returns> the minimum of the selected field quantity.</returns>
        public static double Minimum(VirtualLabAPI.Core.Numerics.ComplexField field, FieldQuantity fieldQuantity, out Vector position)
        {
            VL_Fields.CheckData(field, nameof(Minimum), "input field");

            // The position is searched on the complex part matching the quantity. The value at
            // that position is then evaluated for the full quantity, so the returned number is in
            // the requested quantity.
            position = ComplexFieldEvaluation.GetMinValuePosition(field, fieldQuantity.ToComplexPart());

            // The position's X and Y are used as indices into the field, so the position found
            // above is a sample index, not a physical coordinate.
            return field[position.X, position.Y].EvaluateFielQuantity(fieldQuantity);
        }

        /// <summary>
        /// This function gets the maximum value of the selected field quantity and the corresponding position.
        /// </summary>
        /// <param name="field">Field representation from which the maximum is to be found.</param>
        /// <param name="fieldQuantity">Field quantity that is to be evaluated.</param>
        /// <param name="position">The position of the maximum value. Position is returned as a <see cref="Vector"/>.</param>
        /// <returns> the maximum of the selected field quantity.</returns>
        public static double Maximum(VirtualLabAPI.Core.Numerics.ComplexField field, FieldQuantity fieldQuantity, out Vector position)
        {
            VL_Fields.CheckData(field, nameof(Maximum), "input field");

            // As for the minimum, the position is a sample index, and the value at it is evaluated
            // for the requested quantity.
            position = ComplexFieldEvaluation.GetMaxValuePosition(field, fieldQuantity.ToComplexPart());

            return field[position.X, position.Y].EvaluateFielQuantity(fieldQuantity);
        }
        #endregion

        #region detectors other evaluations

        ///<inheritdoc cref = "FiberCouplingEfficiency(ComplexAmplitude, ComplexAmplitude, ComplexAmplitude)"/>
        /// <param name="numericalAperture">Specifies the numerical aperture of the Gaussian fiber mode.</param>
        public static PhysicalValue FiberCouplingEfficiency_NumericalAperture(ComplexAmplitude field, double numericalAperture, ComplexAmplitude incidentField = null)
        {
            VL_Fields.CheckData(field, "Fiber Coupling Efficiency", "input field");

            FiberCouplingEfficiencyEvaluation fiberOptions = new FiberCouplingEfficiencyEvaluation
            {
                UsedIn = SpreadSheetObjectUsedIn.Programming,
                SpecificationByGaussianFiberMode = true,
                SpecificationOfGaussianFiberModeByNA = true,
                NAOfGaussianMode = numericalAperture
            };
            
            if (incidentField != null)
            {
                fiberOptions.EffRelatedToInputField = true;
                fiberOptions.InputField = incidentField;
            }
            else
            {
                fiberOptions.EffRelatedToInputField = false;
            }

            fiberOptions.Apply(field);
            // When evaluation returns no list of physical values, an ArgumentException is thrown
            // instead of returning null.
            if (fiberOptions.Result != null && fiberOptions.Result.Data is List<PhysicalValue>)
            {
                return ((List<PhysicalValue>)fiberOptions.Result.Data)[0];
            }
            else
            {
                throw new ArgumentException("Fiber Coupling Efficiency detector could not be evaluated.");
            }
        }

        /// <inheritdoc cref="FiberCouplingEfficiency(ComplexAmplitude, ComplexAmplitude, ComplexAmplitude)"/>
        /// <param name="modeDiameter">Specifies the diameter of the Gaussian fiber mode.</param>
        public static PhysicalValue FiberCouplingEfficiency_ModeDiameter(ComplexAmplitude field, double modeDiameter, ComplexAmplitude incidentField = null)
        {
            VL_Fields.CheckData(field, "Fiber Coupling Efficiency", "input field");

            FiberCouplingEfficiencyEvaluation fiberOptions = new FiberCouplingEfficiencyEvaluation
            {
                UsedIn = SpreadSheetObjectUsedIn.Programming,
                SpecificationByGaussianFiberMode = true,
                SpecificationOfGaussianFiberModeByNA = false,
                DiameterOfGaussianMode = modeDiameter
            };
            
            if (incidentField != null)
            {
                fiberOptions.EffRelatedToInputField = true;
                fiberOptions.InputField = incidentField;
            }
            else
            {
                fiberOptions.EffRelatedToInputField = false;
            }

            fiberOptions.Apply(field);
            // When evaluation returns no list of physical values, an ArgumentException is thrown
            // instead of returning null.
            if (fiberOptions.Result != null && fiberOptions.Result.Data is List<PhysicalValue>)
            {
                return ((List<PhysicalValue>)fiberOptions.Result.Data)[0];
            }
            else
            {
                throw new ArgumentException("Fiber Coupling Efficiency detector could not be evaluated.");
            }
        }

        /// <summary>
        /// This evaluation function calculates the fiber coupling efficiency of a field.
        /// </summary>
        /// <param name="field">Field representation from which the fiber coupling efficiency is to be calculated.</param>
        /// <param name="fiberMode">Specifies the fiber mode field.</param>
        /// <param name="incidentField">Optional parameter.
        /// Is the field that enters the optical system being under investigation.
        /// It is used to scale the calculated efficiency with respect to this field.
        /// </param>
        /// <returns>The fiber coupling efficiency.</returns>
        /// <exception cref="ArgumentException">If the detector could not be evaluated.</exception>
        public static PhysicalValue FiberCouplingEfficiency(ComplexAmplitude field, ComplexAmplitude fiberMode, ComplexAmplitude incidentField = null)
        {
            VL_Fields.CheckData(field, "Fiber Coupling Efficiency", "input field");

            FiberCouplingEfficiencyEvaluation fiberOptions = new FiberCouplingEfficiencyEvaluation
            {
                UsedIn = SpreadSheetObjectUsedIn.Programming,
                SpecificationByGaussianFiberMode = false,
                SignalField = fiberMode,
            };
            
            if (incidentField != null)
            {
                fiberOptions.EffRelatedToInputField = true;
                fiberOptions.InputField = incidentField;
            }
            else
            {
                fiberOptions.EffRelatedToInputField = false;
            }

            fiberOptions.Apply(field);
            // When evaluation returns no list of physical values, an ArgumentException is thrown
            // instead of returning null.
            if (fiberOptions.Result != null && fiberOptions.Result.Data is List<PhysicalValue>)
            {
                return ((List<PhysicalValue>)fiberOptions.Result.Data)[0];
            }
            else
            {
                throw new ArgumentException("Fiber Coupling Efficiency detector could not be evaluated.");
            }
        }

        /// <summary>
        /// This function computes the numerical sum of the selected field quantity.
        /// </summary>
        /// <param name="field">Field for which the sum of the field values is calculated.</param>
        /// <param name="fieldQuantity">Field quantity that is to be evaluated.</param>
        /// <returns> the sum of the field values of the field quantity.</returns>
        public static double SumOfFieldValues(VirtualLabAPI.Core.Numerics.ComplexField field, FieldQuantity fieldQuantity)
        {
            VL_Fields.CheckData(field, "Sum of Field Values", "input field");

            // Only the real part of the complex sum is returned; the imaginary part is discarded.
            return ComplexFieldEvaluation.GetSum(field, fieldQuantity.ToComplexPart()).Re;
        }

        /// <summary>
        /// Computes the power of an electromagnetic field in its true dimension.
        /// </summary>
        /// <param name="field">Input field</param>
        /// <returns>Object of type <see cref="PhysicalValue"/> which represents the result, comprising the numerical value and its physical dimension</returns>
        /// <remarks>
        /// The algorithm for computing the power of an electromagnetic field in its true dimension is a scalar approximation and 
        /// merely available for field representations of type <see cref="ComplexAmplitude"/>.
        /// The prior preconditions are that the field is located in air and that the field propagation direction is orthogonal to the array on
        /// which the field is defined.Moreover, the power is evaluated for the directions of E_x and E_y only.
        /// </remarks>
        public static PhysicalValue ParaxialPower(ComplexAmplitude field)
        {
            VL_Fields.CheckData(field, "Paraxial Power", "input field");

            #region compute power in scalar approximation

            // Intensities of Ex and Ey are summed separately and then added. Other field
            // components never enter the power.
            FieldQuantity quantity = FieldQuantity.IntensityFactor2;
            double sumOfField_x = SumOfFieldValues(VL_Fields.ExtractComplexField(field, VectorialComponent.Ex), quantity);
            // A field with no Ey component depends on ExtractComplexField's behaviour for that
            // component.
            double sumOfField_y = SumOfFieldValues(VL_Fields.ExtractComplexField(field, VectorialComponent.Ey), quantity);

            // compute result
            double powerResult = sumOfField_x + sumOfField_y;

            #endregion

            // The empty suffix labels this as whole-field power, which distinguishes it from the
            // region variant.
            return EnergyDensityDetectorLPE.CalculatePower(powerResult, field, "");
        }

        /// <summary>
        /// Computes the power of an electromagnetic field in its true dimension.
        /// </summary>
        /// <param name="field">Input field</param>
        /// <param name="centerPoint">Center point of the region in m</param>
        /// <param name="size">Coordinates of the size span of the rectangular region in m</param>
        /// <returns>Object of type <see cref="PhysicalValue"/> which represents the result, comprising the numerical value and its physical dimension</returns>
        /// <remarks>
        /// <para>The algorithm for computing the power of an electromagnetic field in its true dimension is a scalar approximation and 
        /// merely available for field representations of type <see cref="ComplexAmplitude"/>.
        /// The prior preconditions are that the field is located in air and that the field propagation direction is orthogonal to the array on
        /// which the field is defined.Moreover, the power is evaluated for the directions of E_x and E_y only.</para>
        /// </remarks>
        public static PhysicalValue ParaxialPower(ComplexAmplitude field, VectorD centerPoint, VectorD size)
        {
            VL_Fields.CheckData(field, "Paraxial Power", "input field");

            #region compute power in scalar approximation

            // The physical rectangle is converted to pixel coordinates, so the sum covers only the
            // samples inside the rectangle.
            RectangleD region = RectangleD.RectangleDFromCenter(centerPoint, size);
            Rectangle pixelRegion = CoordinateTransformations.RectangleFromPhysicalToPixelCoordinates((RectangleF)region, field.SamplingParameters);

            // sum of the intensity field
            VirtualLabAPI.Core.Numerics.ComplexField EField_x = VL_Fields.ExtractComplexField(field, VectorialComponent.Ex);
            VirtualLabAPI.Core.Numerics.ComplexField EField_y = VL_Fields.ExtractComplexField(field, VectorialComponent.Ey);

            FieldQuantity quantity = FieldQuantity.IntensityFactor2;
            double sumOfField_x = ComplexFieldEvaluation.GetSum(EField_x, quantity.ToComplexPart(), pixelRegion).Re;
            double sumOfField_y = ComplexFieldEvaluation.GetSum(EField_y, quantity.ToComplexPart(), pixelRegion).Re;

            // compute result
            double powerResult = sumOfField_x + sumOfField_y;

            #endregion

            // The " in Region" suffix distinguishes this result's label from the whole-field
            // power.
            return EnergyDensityDetectorLPE.CalculatePower(powerResult, field, " in Region");
        }
        #endregion

        #region detectors aberrations

        /// <summary>
        /// This evaluation function determines the Seidel aberration coefficients for the wavefront of a field.
        /// </summary>
        /// <param name="field">Field representation from which the Seidel aberrations are to be calculated.</param>
        /// <param name="sphericalPhaseIsReference">Specifies whether or not the spherical phase is the reference wavefront.</param>
        /// <param name="evaluateEy">If <see langword="true" />,  the E<sub>y</sub> component is evaluated instead of E<sub>x</sub> .</param>
        /// <returns> a List of the Seidel aberration coefficients.</returns>
        public static List<PhysicalValue> SeidelAberrations(ComplexAmplitude field, bool sphericalPhaseIsReference, bool evaluateEy = false)
        {
            VL_Fields.CheckData(field, "Seidel Aberrations", "input field");

            // The decomposition object is disposed once the result list has been extracted.
            using (ZernikeDecompositionLPE lpZernike = new ZernikeDecompositionLPE())
            {
                lpZernike.FittedAberrations = AberrationsType.Seidel;

                // True chooses a spherical-phase reference wavefront; false chooses a geometrical
                // reference.
                if (sphericalPhaseIsReference)
                {
                    lpZernike.SphericalPhaseFitSettings.ReferenceWavefront = WavefrontReferenceType.SphericalPhase;
                }
                else
                {
                    lpZernike.SphericalPhaseFitSettings.ReferenceWavefront = WavefrontReferenceType.GeometricalRef;
                }

                lpZernike.UsedInMainWindow = true;
                lpZernike.EvaluateEy = evaluateEy;

                return extractListOfPhysicalValues(lpZernike.EvaluateDetector(field));
            }
        }

        /// <inheritdoc cref="SeidelAberrations(ComplexAmplitude, bool, bool)" />
        /// <summary>
        /// This evaluation function determines the Zernike fringe aberration coefficients for the wavefront of a field.
        /// </summary>
        /// <param name="numberOfCoefficients">Factor of the base topology. The wavefront is then approximated by the first
        /// <paramref name="numberOfCoefficients"/> Zernike fringe coefficients.</param>
        /// <returns> a List with the Zernike Fringe aberration coefficients.</returns>
        public static List<PhysicalValue> ZernikeFringeAberrations(ComplexAmplitude field, int numberOfCoefficients, bool sphericalPhaseIsReference, bool evaluateEy = false)
        {
            VL_Fields.CheckData(field, "Zernike Fringe Aberrations", "input field");

            using (ZernikeDecompositionLPE lpZernike = new ZernikeDecompositionLPE())
            {
                lpZernike.FittedAberrations = AberrationsType.ZernikeFringe;

                if (sphericalPhaseIsReference)
                {
                    lpZernike.SphericalPhaseFitSettings.ReferenceWavefront = WavefrontReferenceType.SphericalPhase;
                }
                else
                {
                    lpZernike.SphericalPhaseFitSettings.ReferenceWavefront = WavefrontReferenceType.GeometricalRef;
                }

                // The polynomial degree is derived from the requested number of coefficients via
                // the triangle-number index, rounded up, minus one. For example, 10 coefficients
                // are a triangle number with index 4, which gives degree 3. For 11 coefficients
                // the index lies between 4 and 5, so it rounds up to 5 and gives degree 4, which
                // fits at least the requested number.
                lpZernike.PolynomialDegree = (int)Math.Ceiling(MathFunctions.IndexOfTriangleNumber(numberOfCoefficients)) - 1;

                lpZernike.UsedInMainWindow = true;
                lpZernike.EvaluateEy = evaluateEy;

                return extractListOfPhysicalValues(lpZernike.EvaluateDetector(field));
            }
        }
        #endregion

        #region detectors helper functions

        /// <summary>
        /// Creates an result instance of type <see cref="DetectorResultObject"/>.<br/>
        /// </summary>
        /// <param name="document">Specifies the VirtualLab Document that is to be used and THAT created the evaluation function 
        /// and - most of all - from which the sampling information is derived.</param>
        /// <param name="description">Description of the result.</param>
        /// <param name="group">Specifies the grouping to which the result is to be attached. Results are stored
        /// in a list in the group "/ <paramref name="group"/>", where for each unique <paramref name="description"/>
        /// one result is stored.</param>
        /// <returns></returns>
        public static DetectorResultObject CreateDetectorResult(IDocument document, string description, string group = "")
        {
            return new DetectorResultObject(document, group, description);
        }

        /// <summary>
        /// Creates an result instance of type <see cref="DetectorResultObject"/>.<br/>
        /// </summary>
        /// <param name="physicalValues">Specifies the data to be stored.</param>
        /// <returns></returns>
        public static DetectorResultObject CreateDetectorResult(List<PhysicalValue> physicalValues)
        {
            return new DetectorResultObject(physicalValues, "");
        }

        /// <summary>
        /// Creates an result instance of type <see cref="DetectorResultObject"/>.<br/>
        /// </summary>
        /// <param name="physicalValues">Specifies the data to be stored.</param>
        /// <returns></returns>
        public static DetectorResultObject CreateDetectorResult(List<PhysicalValueComplex> physicalValues)
        {
            // Complex values are upcast to the common base type so that they can share the
            // base-list constructor.
            return new DetectorResultObject(physicalValues.Cast<PhysicalValueBase>().ToList(), "");
        }

        /// <summary>
        /// Creates an result instance of type <see cref="DetectorResultObject"/>.<br/>
        /// </summary>
        /// <param name="physicalValues">Specifies the data to be stored.</param>
        /// <returns></returns>
        public static DetectorResultObject CreateDetectorResult(params PhysicalValueBase[] physicalValues)
        {
            // The params array is copied into a new list, so later changes to the array do not
            // affect the result.
            return new DetectorResultObject(new List<PhysicalValueBase>(physicalValues), "");
        }

        /// <summary>
        /// This method reads the wavelength information stored in the data arrays/cubes.
        /// </summary>
        /// <param name="listDataArray">A list of data sets from which the wavelength information is to be extracted.</param>
        /// <returns>List of wavelengths - certain item being NaN if data set does not contain information.</returns>
        public static List<double> ReadWavelengthInformation(List<DataArrayBase> listDataArray)
        {
            List<double> returnValues = new List<double>();
            // The output keeps the order of the input, one entry per data set, with NaN wherever
            // no wavelength is stored.
            foreach (DataArrayBase dataArray in listDataArray)
            {
                returnValues.Add(ReadWavelengthInformation(dataArray));
            }

            return returnValues;
        }

        /// <summary>
        /// This method reads the wavelength information stored in the data arrays/cubes.
        /// </summary>
        /// <param name="dataArray">Data set from which the wavelength information is to be extracted.</param>
        /// <returns>The wavelength - NaN if not contained.</returns>
        public static double ReadWavelengthInformation(DataArrayBase dataArray)
        {
            // The null-conditional access with "== true" treats a missing dictionary the same as a
            // missing key, and both give NaN. The stored value is unboxed as a double, so a value
            // of another type throws InvalidCastException.
            if (dataArray.AdditionalInformation?.ContainsKey(DataArrayBase.AdditionalInfoName_SingleWavelength) == true)
            {
                return (double)dataArray.AdditionalInformation[DataArrayBase.AdditionalInfoName_SingleWavelength];
            }

            return double.NaN;
        }

        // helper function to extract physical values from results of detector evaluations
        private static List<PhysicalValue> extractListOfPhysicalValues(List<DetectorResultObject> results)
        {
            // The first result whose data is a list of physical values is returned, and later
            // results are ignored. An empty list of results, or one with no such entry, throws an
            // exception.
            for (int i = 0; i < results.Count; i++)
            {
                DetectorResultObject result = results[i];
                if (result.Data is List<PhysicalValue>)
                {
                    return ((List<PhysicalValue>)result.Data);
                }
            }
            throw new ArgumentException("Detector yielded no list of physical values as result.");
        }

        // auxiliary function that converts ComplexAmplitude into VL classes of type IRegion1D2D.
        // possible if not the whole field is wished to be evaluated
        private static IRegion1D2D convertComplexAmplitudeToRegion(ComplexAmplitude evaluationRegion, bool isOneD)
        {
            // check if evaluationRegion is defined - if so: convert it
            IRegion1D2D returnRegion = null;

            // A null evaluation region is returned as null, and the merit routine then derives the
            // region from the field itself.
            if (evaluationRegion != null)
            {
                // This changes the type of the caller's evaluationRegion object in place. The
                // change is visible to the caller after the call returns. A region that is already
                // marked as a signal region is left unchanged.
                if (!evaluationRegion.IsSignalRegion)
                {
                    // A spatial field becomes a spatial signal region, and a non-spatial field
                    // becomes a Fourier signal region. This keeps the region in the same domain as
                    // its data.
                    if (evaluationRegion.IsSpatial)
                    {
                        evaluationRegion.ComplexAmplitudeType = ComplexAmplitudeType.Signal;
                    }
                    else
                    {
                        evaluationRegion.ComplexAmplitudeType = ComplexAmplitudeType.SignalRegionFourier;
                    }
                }

                // The region's dimensionality follows the evaluated field, not the region
                // amplitude, so both are expected to have the same dimensionality.
                if (isOneD)
                {
                    returnRegion = new VirtualLabAPI.Core.Numerics.Region1D.SampledRegion1D(evaluationRegion);
                }
                else
                {
                    returnRegion = new VirtualLabAPI.Core.Numerics.Region2D.SampledRegion2D(evaluationRegion);
                }
            }

            return returnRegion;
        }
        #endregion
    }
}
