using Wyrowski.Infrastructure.Interfaces;
using System;
using System.Threading;
using System.Linq;

using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.Functions;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.RigorousAnalysis;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.Propagation;
using VirtualLabAPI.Core.Coating;
using VirtualLabAPI.Core.SupportFunctions;
using VirtualLabAPI.Core.FreeSpacePropagation;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.Core.TransitionPointLayers;

namespace VirtualLab.Programming
{
    /// <summary>
    /// This c# class contains methods that correspond to the free space propagation operators within VirtualLab
    /// </summary>
    public static partial class VL_Propagations
    {
        private const string noFieldErrorMessage = "No input field given to the {0} Operator.";
        

        /// <summary>
        /// The analytic linear phase is folded into the sampled data so the propagation operators
        /// work on sampled data only. A warning is logged each time this happens.
        /// </summary>
        private static ComplexAmplitude sampleLinearPhase(ComplexAmplitude inputField)
        {
            // if there is a linear phase present, sample the data and set the analytic phase part to zero
            if (inputField.LinearPhaseFunction != new LinearFunction(0, 0, 0))
            {
                ((ILogMessages)Globals.DataDisplay).LogWarning("The analytic linear phase has been multiplied on the sampled data.");
                return VL_Fields.SampleLinearPhaseFromDirectionVector(inputField, InterpolationMethod.Cubic);
            }
            else
                return inputField;
        }

        private static HarmonicFieldsSet sampleLinearPhase(HarmonicFieldsSet inputField)
        {
            // The work is done on a new set built from the input, and each entry is replaced in
            // it, so the caller's set is not reassigned entry by entry.
            HarmonicFieldsSet retval = new HarmonicFieldsSet(inputField);

            // Each wave is handled on its own. An empty set gives an empty result.
            for (int i = 0; i < retval.Count; i++)
            {
                var singleWave = retval[i];

                retval[i] = sampleLinearPhase(singleWave);
            }

            return retval;
        }

        #region auto propagation

        /// <summary>
        /// Executes the automatic free-space propagation from plane z=0 to the position z=propagationDistance. 
        /// Depending on the operator's settings, the Angular Spectrum of Plane Waves (SPW), the Fresnel Integral, 
        /// the Far Field Wrapper, and the GLO calculation (exact linear propagation), are combined to reach this plane.
        /// </summary>
        /// <param name="field">Input field of type ComplexAmplitude or HarmonicFieldsSet</param>
        /// <param name="propagationDistance">Propagation distance which is given in meters</param>
        /// <param name="accuracyFactor">Allows adjusting the accuracy which is reached by the individual operators. Acts as a scaling factor and is set by default to 1</param>
        /// <param name="deviationThreshold">Sampling accuracy of the input field. Measured as the maximum relative deviation for all sampling points within the data tube of this field. Default is NaN</param>
        /// <param name="useSPWOperator">Use SPW (angular spectrum) operator or not</param>
        /// <param name="useFresnelOperator">Use Fresnel operator or not</param>
        /// <param name="useFarFieldOperator">Use far field operator or not</param>
        /// <param name="useGeometricalOpticsOperator">Use GLO operator or not</param>
        /// <param name="showLoggingInMessagesTab">if true writes chosen method into message tab of GUI</param>
        /// <returns>propagated field output</returns>
        public static ComplexAmplitude AutomaticPropagationOperator(ComplexAmplitude field, double propagationDistance,
                                                                    double accuracyFactor = 1,
                                                                    double deviationThreshold = double.NaN,
                                                                    bool useSPWOperator = true, 
                                                                    bool useFresnelOperator = true, 
                                                                    bool useFarFieldOperator = true, 
                                                                    bool useGeometricalOpticsOperator = true,
                                                                    bool showLoggingInMessagesTab = false)
        {
            // execute operator
            return (ComplexAmplitude)automaticPropagationOperator(field, propagationDistance, accuracyFactor,
                                                        deviationThreshold, useSPWOperator, useFresnelOperator,
                                                        useFarFieldOperator, useGeometricalOpticsOperator, showLoggingInMessagesTab);
        }

        /// <summary>
        /// Executes the automatic free-space propagation from plane z=0 to the position z=propagationDistance. 
        /// Depending on the operator's settings, the Angular Spectrum of Plane Waves (SPW), the Fresnel Integral, 
        /// the Far Field Wrapper, and the GLO calculation (exact linear propagation), are combined to reach this plane.
        /// </summary>
        /// <param name="field">Input field of type ComplexAmplitude or HarmonicFieldsSet</param>
        /// <param name="propagationDistance">Propagation distance which is given in meters</param>
        /// <param name="accuracyFactor">Allows adjusting the accuracy which is reached by the individual operators. Acts as a scaling factor and is set by default to 1</param>
        /// <param name="deviationThreshold">Sampling accuracy of the input field. Measured as the maximum relative deviation for all sampling points within the data tube of this field. Default is NaN</param>
        /// <param name="useSPWOperator">Use SPW (angular spectrum) operator or not</param>
        /// <param name="useFresnelOperator">Use Fresnel operator or not</param>
        /// <param name="useFarFieldOperator">Use far field operator or not</param>
        /// <param name="useGeometricalOpticsOperator">Use GLO operator or not</param>
        /// <param name="showLoggingInMessagesTab">if true writes chosen method into message tab of GUI</param>
        /// <returns>propagated field output</returns>
        public static HarmonicFieldsSet AutomaticPropagationOperator(HarmonicFieldsSet field, double propagationDistance, 
                                                                    double accuracyFactor = 1, 
                                                                    double deviationThreshold = double.NaN, 
                                                                    bool useSPWOperator = true,
                                                                    bool useFresnelOperator = true,
                                                                    bool useFarFieldOperator = true,
                                                                    bool useGeometricalOpticsOperator = true,
                                                                    bool showLoggingInMessagesTab = false)
        {
            //execute operator
            return (HarmonicFieldsSet)automaticPropagationOperator(field, propagationDistance, accuracyFactor,
                                                        deviationThreshold, useSPWOperator, useFresnelOperator,
                                                        useFarFieldOperator, useGeometricalOpticsOperator, showLoggingInMessagesTab);
        }

        private static FieldRepresentationObject automaticPropagationOperator(FieldRepresentationObject field
                                                                    , double propagationDistance,
                                                                    double accuracyFactor = 1,
                                                                    double deviationThreshold = double.NaN,
                                                                    bool useSPWOperator = true,
                                                                    bool useFresnelOperator = true,
                                                                    bool useFarFieldOperator = true,
                                                                    bool useGeometricalOpticsOperator = true,
                                                                    bool showLoggingInMessagesTab = false)
        {
            // A null field is rejected before any operator is built.
            if (field == null)
                throw new ArgumentException(string.Format(noFieldErrorMessage, "Automatic Propagation"));

            // if there is linear phase, multiply it on sampled data and set analytic part to zero
            field = field is HarmonicFieldsSet set ? (FieldRepresentationObject)sampleLinearPhase(set) : sampleLinearPhase((ComplexAmplitude)field);

            // NaN is the marker for "use the global default". Passing NaN explicitly gives the
            // same result as omitting the argument.
            if (double.IsNaN(deviationThreshold)) deviationThreshold = Globals.Defaults.DeviationThreshold;

            AutomaticSelectionOperator autoOp = new AutomaticSelectionOperator()
            {
                Distance = propagationDistance,
                AccuracyFactor = accuracyFactor,
                DeviationThreshold = deviationThreshold,
                UseFarField = useFarFieldOperator,
                UseGoop = useGeometricalOpticsOperator,
                UseSPW = useSPWOperator,
                UseParaxialPropagation = useFresnelOperator
            };
            
            // Logging only changes where the operator reports its chosen method, not the
            // propagation result.
            if (showLoggingInMessagesTab)
                autoOp.UsedIn = SpreadSheetObjectUsedIn.GuiAndLogging;
            else
                autoOp.UsedIn = SpreadSheetObjectUsedIn.GuiCommunicationOnly;
            
            // execute nearfield propagation method which yields the propagated field
            return autoOp.Apply(field);
        }
        #endregion

        #region far field

        /// <summary>
        /// Calculates the electromagnetic field after free-space propagation of a certain propagation distance via the far field operator.
        /// </summary>
        /// <param name="field">Input field of type ComplexAmplitude or HarmonicFieldsSet</param>
        /// <param name="propagationDistance">Positive/negative propagation distance in meter</param>
        /// <param name="accuracyFactor">Allows weakening (values>1) or strengthen (values less than 1) the accuracy</param>
        /// <param name="paraxialMode">Determines whether marginal fields should be treated using exact calculation (false) or the paraxial approximation (true)</param>
        /// <param name="farFieldPropagationMode">Computer far field could be calculated either using FFT or Brute Force computation.</param>
        /// <returns></returns>
        public static ComplexAmplitude FarFieldOperator(ComplexAmplitude field, double propagationDistance,
                                                double accuracyFactor = 1, bool paraxialMode = false,
                                                FarFieldPropagationMode farFieldPropagationMode = FarFieldPropagationMode.ApproximationViaFFT)
        {
            if (field == null)
                throw new ArgumentException(string.Format(noFieldErrorMessage, "Far Field"));

            // if there is linear phase, multiply it on sampled data and set analytic part to zero
            field = sampleLinearPhase(field);

            //Determine refractive index
            Complex refractiveIndex = field.EmbeddingMedium.GetComplexRefractiveIndex(field.Wavelength);

            bool calculationAborted = false;

            // The index of the embedding medium at the field's own wavelength is passed in. For a
            // set, each wave therefore uses its own wavelength.
            ComplexAmplitude retval = ElementaryFieldScalingPropagationOperators.FarFieldPropagation(
                                            field,
                                            propagationDistance,
                                            refractiveIndex,
                                            accuracyFactor,
                                            true,
                                            1, 
                                            new VectorD(), 
                                            BasicParameter.eApertureShape.Rectangular, 
                                            0,
                                            true,
                                            1,
                                            0,
                                            new SamplingParameters(),
                                            ref calculationAborted, 
                                            InterpolationMethod.Cubic,
                                            farFieldPropagationMode, 
                                            paraxialMode);

            return retval;
        }

        /// <summary>
        /// Calculates the electromagnetic field after free-space propagation of a certain propagation distance via the far field operator.
        /// </summary>
        /// <param name="field">Input field of type ComplexAmplitude or HarmonicFieldsSet</param>
        /// <param name="propagationDistance">Positive/negative propagation distance in meter</param>
        /// <param name="accuracyFactor">Allows weakening (values>1) or strengthen (values less than 1) the accuracy</param>
        /// <param name="paraxialMode">Determines whether marginal fields should be treated using exact calculation (false) or the paraxial approximation (true)</param>
        /// <param name="farFieldPropagationMode">Computer far field could be calculated either using FFT or Brute Force computation.</param>
        /// <returns></returns>
        public static HarmonicFieldsSet FarFieldOperator(HarmonicFieldsSet field, double propagationDistance,
                                    double accuracyFactor = 1, bool paraxialMode = false,
                                    FarFieldPropagationMode farFieldPropagationMode = FarFieldPropagationMode.ApproximationViaFFT)
        {
            if (field == null)
                throw new ArgumentException(string.Format(noFieldErrorMessage, "Far Field"));

            // if there is linear phase, multiply it on sampled data and set analytic part to zero
            field = sampleLinearPhase(field);

            HarmonicFieldsSet retval = new HarmonicFieldsSet();

            // Each harmonic wave is propagated separately and added in the same order. An empty
            // set returns an empty set.
            for (int i = 0; i < field.Count; i++)
            {
                ComplexAmplitude singleWave = field[i];

                //Evaluate it for each wave present
                ComplexAmplitude propagatedWave = VL_Propagations.FarFieldOperator(singleWave, propagationDistance,
                                                                                   accuracyFactor, paraxialMode, farFieldPropagationMode);

                retval.Add(propagatedWave);
            }

            return retval;
        }

        #endregion

        #region Fresnel
        /// <summary>
        /// Calculates the electromagnetic field after free-space propagation of a certain propagation distance via the paraxial Fresnel operator
        /// (expressed as convolution integral).
        /// </summary>
        /// <param name="field">Input field of type ComplexAmplitude or HarmonicFieldsSet</param>
        /// <param name="propagationDistance">Positive/negative propagation distance in meter</param>
        /// <param name="accuracyFactor">Allows weakening (values>1) or strengthen (values less than 1) the accuracy</param>
        /// <returns></returns>
        public static ComplexAmplitude FresnelPropagationOperator(ComplexAmplitude field, double propagationDistance,
                                                        double accuracyFactor = 1)
        {
            if (field == null)
                throw new ArgumentException(string.Format(noFieldErrorMessage, "Fresnel Propagation"));

            // if there is linear phase, multiply it on sampled data and set analytic part to zero
            field = sampleLinearPhase(field);

            //Determine refractive index
            Complex refractiveIndex = field.EmbeddingMedium.GetComplexRefractiveIndex(field.Wavelength);

            bool calculationAborted = false;

            // The Fresnel transform uses the real embedding medium index at the field's
            // wavelength, taken from the sampled field.
            ComplexAmplitude retval = ElementaryFieldScalingPropagationOperators.Frt(field, propagationDistance,
                                                                                      refractiveIndex,
                                                                                      accuracyFactor,
                                                                                      ref calculationAborted);
            
            return retval;
        }

        /// <summary>
        /// Calculates the electromagnetic field after free-space propagation of a certain propagation distance via the paraxial Fresnel operator
        /// (expressed as convolution integral).
        /// </summary>
        /// <param name="field">Input field of type ComplexAmplitude or HarmonicFieldsSet</param>
        /// <param name="propagationDistance">Positive/negative propagation distance in meter</param>
        /// <param name="accuracyFactor">Allows weakening (values>1) or strengthen (values less than 1) the accuracy</param>
        /// <returns></returns>
        public static HarmonicFieldsSet FresnelPropagationOperator(HarmonicFieldsSet field, double propagationDistance,
                                                double accuracyFactor = 1)
        {
            if (field == null)
                throw new ArgumentException(string.Format(noFieldErrorMessage, "Fresnel Propagation"));

            // if there is linear phase, multiply it on sampled data and set analytic part to zero
            field = sampleLinearPhase(field);

            HarmonicFieldsSet retval = new HarmonicFieldsSet();

            for (int i = 0; i < field.Count; i++)
            {
                ComplexAmplitude singleWave = field[i];

                ComplexAmplitude propagatedWave = VL_Propagations.FresnelPropagationOperator(singleWave, propagationDistance,
                                                                                            accuracyFactor);

                retval.Add(propagatedWave);
            }

            return retval;
        }
        #endregion

        #region GLO

        /// <summary>
        /// Calculates the electromagnetic field after free-space propagation of a certain propagation distance via the Geometrical Optics Operator.
        /// </summary>
        /// <param name="field">Input field of type ComplexAmplitude or HarmonicFieldsSet</param>
        /// <param name="propagationDistance">Positive/negative propagation distance in meter</param>
        /// <param name="approximationLevel">As geometric-optical calculations rely on approximations, derivatives of the phases might be calculated ignoring higher-order terms</param>
        /// <param name="accuracyFactorChannels">Allows weakening (values>1) or strengthen (values less than 1) the channel accuracy</param>
        /// <param name="accuracyFactorRays">Allows weakening (values>1) or strengthen (values less than 1) the ray(?) accuracy</param>
        /// <returns></returns>
        public static HarmonicFieldsSet GeometricalOpticsOperator(HarmonicFieldsSet field, double propagationDistance,
                                                PhaseDerivativeApproximationLevel approximationLevel = PhaseDerivativeApproximationLevel.SecondDerivatives,
                                                double accuracyFactorChannels = 1, double accuracyFactorRays = 1)
        {
            if (field == null)
                throw new ArgumentException(string.Format(noFieldErrorMessage, "Geometrical Optics"));

            // if there is linear phase, multiply it on sampled data and set analytic part to zero
            field = sampleLinearPhase(field);

            HarmonicFieldsSet retval = new HarmonicFieldsSet();

            for (int i = 0; i < field.Count; i++)
            {
                ComplexAmplitude singleWave = field[i];

                // Each wave goes through the single-field geometrical optics overload with the
                // same settings.
                ComplexAmplitude propagatedWave = VL_Propagations.GeometricalOpticsOperator(singleWave, propagationDistance, approximationLevel,
                                                                                            accuracyFactorChannels, accuracyFactorRays);

                retval.Add(propagatedWave);
            }

            return retval;
        }
        #endregion

        #region SPW

        /// <summary>
        ///  Calculates the electromagnetic field after free-space propagation of a certain propagation distance via the Angular Spectrum of Plane Waves (SPW) approach.
        /// </summary>
        /// <param name="field">Input field of type ComplexAmplitude or HarmonicFieldsSet</param>
        /// <param name="propagationDistance">Positive/negative propagation distance in meter</param>
        /// <param name="accuracyFactor">Allows weakening (values>1) or strengthen (values less than 1) the accuracy</param>
        /// <returns>propagated field</returns>
        public static ComplexAmplitude SPWOperator(ComplexAmplitude field, double propagationDistance, double accuracyFactor = 1)
        {
            //First check if anything went wrong
            if (field == null)
                throw new ArgumentException(string.Format(noFieldErrorMessage, "SPW"));

            // if there is linear phase, multiply it on sampled data and set analytic part to zero
            field = sampleLinearPhase(field);

            //Determine refractive index
            Complex refractiveIndex = field.EmbeddingMedium.GetComplexRefractiveIndex(field.Wavelength);

            bool calculationAborted = false;

            //Execute propagation
            return ElementaryFieldScalingPropagationOperators.Spw(field, propagationDistance, refractiveIndex, accuracyFactor,
                                                                    CancellationToken.None, out calculationAborted);
        }

        /// <summary>
        /// Calculates the electromagnetic field after free-space propagation of a certain propagation distance via the Angular Spectrum of Plane Waves (SPW) approach.
        /// </summary>
        /// <param name="field">Input field of type ComplexAmplitude or HarmonicFieldsSet</param>
        /// <param name="propagationDistance">Positive/negative propagation distance in meter</param>
        /// <param name="accuracyFactor">Allows weakening (values>1) or strengthen (values less than 1) the accuracy</param>
        /// <returns>propagated field</returns>
        public static HarmonicFieldsSet SPWOperator(HarmonicFieldsSet field, double propagationDistance,
                                                    double accuracyFactor = 1)
        {
            //First check if anything went wrong
            if (field == null)
                throw new ArgumentException(string.Format(noFieldErrorMessage, "SPW"));

            // if there is linear phase, multiply it on sampled data and set analytic part to zero
            field = sampleLinearPhase(field);

            HarmonicFieldsSet retval = new HarmonicFieldsSet();

            for (int i = 0; i < field.Count; i++)
            {
                ComplexAmplitude singleWave = field[i];

                ComplexAmplitude propagatedWave = VL_Propagations.SPWOperator(singleWave, propagationDistance, accuracyFactor);

                retval.Add(propagatedWave);
            }

            return retval;
        }

        #endregion

        #region FieldRotation

        /// <summary>
        /// Calculates the electromagnetic field after rotation via GLO rotation operator.
        /// </summary>
        /// <param name="field">Input field of type ComplexAmplitude or HarmonicFieldsSet</param>
        /// <param name="targetPlane">Describes the orientation of the changed plane. Hereby, the normal direction argument describes the reference plane normal, 
        ///                           before rotation, and the after rotation normal direction defines the rotated XY-plane</param>
        /// <param name="extractLinearPhaseBeforeRotation">If set to true, the linear phase is determined and removed before rotation. It is afterwards re-introduced.
        /// As the rotation device may struggle rotating phases with high spatial frequencies, the linear phase may be extracted before rotation.
        /// It is recommended to work with True.</param>
        /// <param name="sampleLinearPhaseAfterRotation">If ExtractLinearPhaseBeforeRotation is selected the linear phase is extracted from the input light field and re-added afterwards.</param>
        /// <param name="fieldSizeFactor">Size of the embedded field is changed (Extended or Reduced) as 'EmbeddedSizeFactor x size of the original field' 
        /// to improve the quality of the rotated results.</param>
        /// <param name="oversamplingFactor">Allows adjusting the sampling intervals of the results.</param>
        /// <param name="phaseDerivativeApproximationLevel">Specifies which corrections should be applied to the phase derivative calculations, 
        ///                                                 as they are needed for the recalculation of the sampling intervals of the results.</param>
        /// <param name="degree_PolynomialPhaseFit">Degree of the interpolating polynomial used to calculated phase derivatives (used if the related parameter is selected accordingly)</param>
        /// <param name="tubeResolutionFactor">Allows adjusting the appropriate resolution value for mapping rays to target profile points</param>
        /// <returns></returns>
        public static HarmonicFieldsSet RotateFieldUsingGeometricalOpticsRotationOperator(HarmonicFieldsSet field, OrientedPlane targetPlane,
                                                                                          bool extractLinearPhaseBeforeRotation = true,
                                                                                          bool sampleLinearPhaseAfterRotation = true, double fieldSizeFactor = 1,
                                                                                          double oversamplingFactor = 1,
                                                                                          PhaseDerivativeApproximationLevel phaseDerivativeApproximationLevel = PhaseDerivativeApproximationLevel.SecondDerivatives,
                                                                                          int degree_PolynomialPhaseFit = 6,
                                                                                          double tubeResolutionFactor = 1)
        {
            return (HarmonicFieldsSet)rotateFieldUsingGeometricalOpticsRotationOperator(field, targetPlane, extractLinearPhaseBeforeRotation,
                                                          sampleLinearPhaseAfterRotation, fieldSizeFactor, oversamplingFactor,
                                                          phaseDerivativeApproximationLevel, degree_PolynomialPhaseFit, tubeResolutionFactor);
        }

        /// <summary>
        /// Calculates the electromagnetic field after rotation via GLO rotation operator.
        /// </summary>
        /// <param name="field">Input field of type ComplexAmplitude or HarmonicFieldsSet</param>
        /// <param name="targetPlane">Describes the orientation of the changed plane. Hereby, the normal direction argument describes the reference plane normal, 
        ///                           before rotation, and the after rotation normal direction defines the rotated XY-plane</param>
        /// <param name="extractLinearPhaseBeforeRotation">If set to true, the linear phase is determined and removed before rotation. It is afterwards re-introduced.
        /// As the rotation device may struggle rotating phases with high spatial frequencies, the linear phase may be extracted before rotation.
        /// It is recommended to work with True.</param>
        /// <param name="sampleLinearPhaseAfterRotation">If ExtractLinearPhaseBeforeRotation is selected the linear phase is extracted from the input light field and re-added afterwards.</param>
        /// <param name="fieldSizeFactor">Size of the embedded field is changed (Extended or Reduced) as 'EmbeddedSizeFactor x size of the original field' 
        /// to improve the quality of the rotated results.</param>
        /// <param name="oversamplingFactor">Allows adjusting the sampling intervals of the results.</param>
        /// <param name="phaseDerivativeApproximationLevel">Specifies which corrections should be applied to the phase derivative calculations, 
        ///                                                 as they are needed for the recalculation of the sampling intervals of the results.</param>
        /// <param name="degree_PolynomialPhaseFit">Degree of the interpolating polynomial used to calculated phase derivatives (used if the related parameter is selected accordingly)</param>
        /// <param name="tubeResolutionFactor">Allows adjusting the appropriate resolution value for mapping rays to target profile points</param>
        /// <returns></returns>
        public static ComplexAmplitude RotateFieldUsingGeometricalOpticsRotationOperator(ComplexAmplitude field,
                                                                                         OrientedPlane targetPlane,
                                                                                         bool extractLinearPhaseBeforeRotation = true,
                                                                                         bool sampleLinearPhaseAfterRotation = true, double fieldSizeFactor = 1,
                                                                                         double oversamplingFactor = 1,
                                                                                         PhaseDerivativeApproximationLevel phaseDerivativeApproximationLevel = PhaseDerivativeApproximationLevel.SecondDerivatives,
                                                                                         int degree_PolynomialPhaseFit = 6,
                                                                                         double tubeResolutionFactor = 1)
        {
            return (ComplexAmplitude)rotateFieldUsingGeometricalOpticsRotationOperator(field, targetPlane, extractLinearPhaseBeforeRotation,
                                                          sampleLinearPhaseAfterRotation, fieldSizeFactor, oversamplingFactor,
                                                          phaseDerivativeApproximationLevel, degree_PolynomialPhaseFit, tubeResolutionFactor);
        }

        
        private static FieldRepresentationObject rotateFieldUsingGeometricalOpticsRotationOperator(FieldRepresentationObject field, OrientedPlane targetPlane,
                                                                                          bool extractLinearPhaseBeforeRotation,
                                                                                          bool sampleLinearPhaseAfterRotation, double fieldSizeFactor = 1,
                                                                                          double oversamplingFactor = 1, 
                                                                                          PhaseDerivativeApproximationLevel phaseDerivativeApproximationLevel = PhaseDerivativeApproximationLevel.SecondDerivatives,
                                                                                          int degree_PolynomialPhaseFit = 6,
                                                                                          double tubeResolutionFactor = 1)
        {
            if (field == null)
                throw new ArgumentException(string.Format(noFieldErrorMessage, "Geometrical Optics Rotation Operator"));

            GeneralGeometricalOpticsTiltOperator goTiltOperator = new GeneralGeometricalOpticsTiltOperator()
            {
                OversamplingFactor = oversamplingFactor,
                AccuracyFactor_Tubes = tubeResolutionFactor,
                FieldSizeFactor = fieldSizeFactor,
                AutomaticMode_Tubes = true,
                AutomaticMode_Sampling = true,
                PhaseDerivativeApproximationLevel = phaseDerivativeApproximationLevel,
                Degree_PolynomialPhaseFit = degree_PolynomialPhaseFit
            };

            // The field is cloned because the rotation works through ref parameters. Without the
            // clone, the caller's object would be changed.
            FieldRepresentationObject retval = (FieldRepresentationObject)field.Clone();


            ComplexAmplitude singleField = retval as ComplexAmplitude;
            if (singleField != null)
            {
                // The rotation replaces singleField through ref, so the result must be taken from
                // that variable and not from the clone.
                ComplexAmplitudeOperations.RotationToTiltedPlaneViaRotationOperator(
                                               ref singleField,
                                               targetPlane,
                                               goTiltOperator,
                                               extractLinearPhaseBeforeRotation,
                                               sampleLinearPhaseAfterRotation);

                retval = singleField;
            }
            else
            {

                HarmonicFieldsSet harmField = retval as HarmonicFieldsSet;
                if (harmField != null)
                {
                    // Each harmonic wave is rotated separately with the same operator instance and
                    // written back at the same index.
                    for (int i = 0; i < harmField.Count; i++)
                    {
                        ComplexAmplitude tmpField = harmField[i];

                        ComplexAmplitudeOperations.RotationToTiltedPlaneViaRotationOperator(
                                                       ref tmpField,
                                                       targetPlane,
                                                       goTiltOperator,
                                                       extractLinearPhaseBeforeRotation,
                                                       sampleLinearPhaseAfterRotation);

                        harmField[i] = tmpField;
                    }

                    retval = harmField;
                }
                else
                {
                    // Any other field representation is rejected after cloning. No partial result
                    // is returned.
                    throw new ArgumentException("The rotation operator only support object of type ComplexAmplitude or  HarmonicFieldsSet.");
                }
            }

            return retval;
        }

        
        /// <summary>
        /// Calculates the electromagnetic field after rotation via Physical Optics rotation operator.
        /// </summary>
        /// <param name="field">Input field of type ComplexAmplitude or HarmonicFieldsSet</param>
        /// <param name="targetPlane">Describes the orientation of the changed plane. Hereby, the normal direction argument describes the reference plane normal, 
        ///                           before rotation, and the after rotation normal direction defines the rotated XY-plane</param>
        /// <param name="extractLinearPhaseBeforeRotation">If set to true, the linear phase is determined and removed before rotation. It is afterwards re-introduced.
        /// As the rotation device may struggle rotating phases with high spatial frequencies, the linear phase may be extracted before rotation.
        /// It is recommended to work with True.</param>
        /// <param name="sampleLinearPhaseAfterRotation">If ExtractLinearPhaseBeforeRotation is selected the linear phase is extracted from the input light field and re-added afterwards.</param>
        /// <param name="fieldSizeFactor">Size of the embedded field is changed (Extended or Reduced) as 'EmbeddedSizeFactor x size of the original field' 
        /// to improve the quality of the rotated results.</param>
        /// <returns></returns>
        public static HarmonicFieldsSet RotateFieldUsingPhysicalOpticsRotationOperator(HarmonicFieldsSet field, OrientedPlane targetPlane,
                                                                                          bool extractLinearPhaseBeforeRotation = true,
                                                                                          bool sampleLinearPhaseAfterRotation = true, double fieldSizeFactor = 1)
        {
            return (HarmonicFieldsSet)rotateFieldUsingPhysicalOpticsRotationOperator(field, targetPlane, extractLinearPhaseBeforeRotation,
                                                          sampleLinearPhaseAfterRotation, fieldSizeFactor);
        }

        /// <summary>
        /// Calculates the electromagnetic field after rotation via Physical Optics rotation operator.
        /// </summary>
        /// <param name="field">Input field of type ComplexAmplitude or HarmonicFieldsSet</param>
        /// <param name="targetPlane">Describes the orientation of the changed plane. Hereby, the normal direction argument describes the reference plane normal, 
        ///                           before rotation, and the after rotation normal direction defines the rotated XY-plane</param>
        /// <param name="extractLinearPhaseBeforeRotation">If set to true, the linear phase is determined and removed before rotation. It is afterwards re-introduced.
        /// As the rotation device may struggle rotating phases with high spatial frequencies, the linear phase may be extracted before rotation.
        /// It is recommended to work with True.</param>
        /// <param name="sampleLinearPhaseAfterRotation">If ExtractLinearPhaseBeforeRotation is selected the linear phase is extracted from the input light field and re-added afterwards.</param>
        /// <param name="fieldSizeFactor">Size of the embedded field is changed (Extended or Reduced) as 'EmbeddedSizeFactor x size of the original field' 
        /// to improve the quality of the rotated results.</param>
        /// <returns></returns>
        public static ComplexAmplitude RotateFieldUsingPhysicalOpticsRotationOperator(ComplexAmplitude field,
                                                                                         OrientedPlane targetPlane,
                                                                                         bool extractLinearPhaseBeforeRotation = true,
                                                                                         bool sampleLinearPhaseAfterRotation = true, double fieldSizeFactor = 1)
        {
            return (ComplexAmplitude)rotateFieldUsingPhysicalOpticsRotationOperator(field, targetPlane, extractLinearPhaseBeforeRotation,
                                                          sampleLinearPhaseAfterRotation, fieldSizeFactor);
        }

        
        private static FieldRepresentationObject rotateFieldUsingPhysicalOpticsRotationOperator(FieldRepresentationObject field, OrientedPlane targetPlane,
                                                                                          bool extractLinearPhaseBeforeRotation,
                                                                                          bool sampleLinearPhaseAfterRotation, double fieldSizeFactor = 1)
        {
            if (field == null)
                throw new ArgumentException(string.Format(noFieldErrorMessage, "Physical Optics Rotation Operator"));

            // The clone keeps the caller's field unchanged by the in-place rotation below.
            FieldRepresentationObject retval = (FieldRepresentationObject)field.Clone();

            // The field size factor is passed on as the spectral tilt operator's accuracy factor.
            RotationToTiltedPlaneBySpectralTiltOperator spectralTiltOperator = new RotationToTiltedPlaneBySpectralTiltOperator()
            {
                AccuracyFactor = fieldSizeFactor
            };


            ComplexAmplitude singleField = retval as ComplexAmplitude;
            if (singleField != null)
            {
                ComplexAmplitudeOperations.RotationToTiltedPlaneViaRotationOperator(
                                               ref singleField,
                                               targetPlane,
                                               spectralTiltOperator,
                                               extractLinearPhaseBeforeRotation,
                                               sampleLinearPhaseAfterRotation);

                retval = singleField;
            }
            else
            {

                HarmonicFieldsSet harmField = retval as HarmonicFieldsSet;
                if (harmField != null)
                {
                    for (int i = 0; i < harmField.Count; i++)
                    {
                        ComplexAmplitude tmpField = harmField[i];

                        ComplexAmplitudeOperations.RotationToTiltedPlaneViaRotationOperator(
                                                       ref tmpField,
                                                       targetPlane,
                                                       spectralTiltOperator,
                                                       extractLinearPhaseBeforeRotation,
                                                       sampleLinearPhaseAfterRotation);

                        harmField[i] = tmpField;
                    }

                    retval = harmField;
                }
                else
                {
                    throw new ArgumentException("The rotation operator only support object of type ComplexAmplitude or  HarmonicFieldsSet.");
                }
            }

            return retval;
        }

        #endregion

        #region interface

        /// <summary>
        /// This operator performs the analytic operation of propagation through an interface between two linear, homogenous media
        /// at a planar interface, based on the Fresnel-Formulas. The coefficients are calculated in a rigorous way.
        /// In the current operator setup,no coating can be added.
        /// </summary>
        /// <param name="field">Input field of type ComplexAmplitude or HarmonicFieldsSet</param>
        /// <param name="planeInterface">
        /// Interface between both media or File describing an interface between both media.
        /// The type of the interface has to be 'PlaneInterface'
        /// </param>
        /// <param name="mediumAfterInterface">Optical medium after the interface as File</param>
        /// <param name="returnTransmittedField">Determines whether transmission of reflection happens. Transmission if true</param>
        /// <param name="accuracyFactor">Allows weakening (values>1) or strengthen (values less than 1) the channel 
        /// accuracy for applying the Gouy phase shift of vectorial diffraction-limited beams. The accuracy factor only applies
        /// if the input light is a vectorial ray-like beam.</param>
        /// <returns>ComplexAmplitude field after interface</returns>
        public static ComplexAmplitude RigorousPlaneInterfaceOperator(ComplexAmplitude field, OpticalInterface planeInterface,
                                                                      HomogeneousMedium mediumAfterInterface,
                                                                      bool returnTransmittedField,
                                                                      double accuracyFactor = 1)
        {
            if (field == null)
                throw new ArgumentException(string.Format(noFieldErrorMessage, "Rigorous Plane Interface"));

            // The null test comes first so that null is reported with the same message as a
            // non-plane interface.
            if (planeInterface == null || !(planeInterface is PlaneInterface))
                throw new ArgumentException("The interface has to be plane.");

            // The coating and its orientation are taken from the interface itself.
            return VirtualLabAPI.Core.Propagation.RigorousPlaneInterfaceOperator.PlaneInterfaceOperation(field, mediumAfterInterface, planeInterface.Coating,
                                                              planeInterface.CoatingOrientation,
                                                              returnTransmittedField, accuracyFactor);
        }
        /// <summary>
        /// This operator performs the analytic operation of propagation through an interface between two linear, homogenous media
        /// at a planar interface, based on the Fresnel-Formulas. The coefficients are calculated in a rigorous way.
        /// In the current operator setup,no coating can be added.
        /// </summary>
        /// <param name="field">Input field of type ComplexAmplitude or HarmonicFieldsSet</param>
        /// <param name="coating"> The complex reflection coefficients of three-layered sphere-like structure</param>
        /// <param name="coatingOrientation"> Determines whether the input coating is applied at the front side (side of inwards normal) or at the back side (side of outwards normal) of the interface</param>
        /// <param name="mediumAfterInterface">Optical medium after the interface as File</param>
        /// <param name="returnTransmittedField">Determines whether transmission of reflection happens. Transmission if true</param>
        /// <param name="accuracyFactor">Allows weakening (values>1) or strengthen (values less than 1) the channel 
        /// accuracy for applying the Gouy phase shift of vectorial diffraction-limited beams. The accuracy factor only applies
        /// if the input light is a vectorial ray-like beam.</param>
        /// <returns>ComplexAmplitude field after interface</returns>
        public static ComplexAmplitude RigorousPlaneInterfaceOperator(ComplexAmplitude field, StandardCoating coating, CoatingOrientation coatingOrientation, HomogeneousMedium mediumAfterInterface,
                                                                      bool returnTransmittedField,
                                                                      double accuracyFactor = 1)
        {
            if (field == null)
                throw new ArgumentException(string.Format(noFieldErrorMessage, "Rigorous Plane Interface"));

            // This overload takes the coating directly instead of reading it from an interface, so
            // no plane-type check is made here.
            return VirtualLabAPI.Core.Propagation.RigorousPlaneInterfaceOperator.PlaneInterfaceOperation(field, mediumAfterInterface, coating,
                                                              coatingOrientation,
                                                              returnTransmittedField, accuracyFactor);
        }
        /// <summary>
        /// This operator performs the analytic operation of propagation through an interface between two linear, homogenous media
        /// at a planar interface, based on the Fresnel-Formulas. The coefficients are calculated in a rigorous way.
        /// In the current operator setup,no coating can be added.
        /// </summary>
        /// <param name="field">Input field of type ComplexAmplitude or HarmonicFieldsSet</param>
        /// <param name="planeInterface">
        /// Interface between both media or File describing an interface between both media.
        /// The type of the interface has to be 'PlaneInterface'
        /// </param>
        /// <param name="mediumAfterInterface">Optical medium after the interface as File</param>
        /// <param name="returnTransmittedField">Determines whether transmission of reflection happens. Transmission if true</param>
        /// <param name="accuracyFactor">Allows weakening (values>1) or strengthen (values less than 1) the channel 
        /// accuracy for applying the Gouy phase shift of vectorial diffraction-limited beams. The accuracy factor only applies
        /// if the input light is a vectorial ray-like beam.</param>
        /// <returns>HarmonicFieldsSet field after interface</returns>
        public static HarmonicFieldsSet RigorousPlaneInterfaceOperator(HarmonicFieldsSet field, OpticalInterface planeInterface,
                                                                       HomogeneousMedium mediumAfterInterface,
                                                                       bool returnTransmittedField,
                                                                       double accuracyFactor = 1)
        {
            if (field == null)
                throw new ArgumentException(string.Format(noFieldErrorMessage, "Rigorous Plane Interface"));

            if (planeInterface == null || !(planeInterface is PlaneInterface))
                throw new ArgumentException("The interface has to be plane.");

            HarmonicFieldsSet retval = new HarmonicFieldsSet();

            for (int i = 0; i < field.Count; i++)
            {
                ComplexAmplitude singleWave = field[i];

                // Each wave is passed through the single-field overload, which repeats the
                // interface checks.
                ComplexAmplitude propagatedWave = VL_Propagations.RigorousPlaneInterfaceOperator(singleWave, planeInterface, mediumAfterInterface,
                                                                                                returnTransmittedField, accuracyFactor);

                retval.Add(propagatedWave);
            }

            return retval;
        }
        /// <summary>
        /// This operator performs the analytic operation of propagation through an interface between two linear, homogenous media
        /// at a planar interface, based on the Fresnel-Formulas. The coefficients are calculated in a rigorous way.
        /// In the current operator setup,no coating can be added.
        /// </summary>
        /// <param name="field">Input field of type ComplexAmplitude or HarmonicFieldsSet</param>
        /// <param name="coating"> The complex reflection coefficients of three-layered sphere-like structure</param>
        /// <param name="coatingOrientation"> Determines whether the input coating is applied at the front side (side of inwards normal) or at the back side (side of outwards normal) of the interface</param>
        /// <param name="mediumAfterInterface">Optical medium after the interface as File</param>
        /// <param name="returnTransmittedField">Determines whether transmission of reflection happens. Transmission if true</param>
        /// <param name="accuracyFactor">Allows weakening (values>1) or strengthen (values less than 1) the channel 
        /// accuracy for applying the Gouy phase shift of vectorial diffraction-limited beams. The accuracy factor only applies
        /// if the input light is a vectorial ray-like beam.</param>
        /// <returns>HarmonicFieldsSet field after interface</returns>
        public static HarmonicFieldsSet RigorousPlaneInterfaceOperator(HarmonicFieldsSet field, StandardCoating coating, CoatingOrientation coatingOrientation,
                                                                       HomogeneousMedium mediumAfterInterface,
                                                                       bool returnTransmittedField,
                                                                       double accuracyFactor = 1)
        {
            if (field == null)
                throw new ArgumentException(string.Format(noFieldErrorMessage, "Rigorous Plane Interface"));

            HarmonicFieldsSet retval = new HarmonicFieldsSet();

            for (int i = 0; i < field.Count; i++)
            {
                ComplexAmplitude singleWave = field[i];

                // Each wave is passed with the same coating, orientation and medium.
                ComplexAmplitude propagatedWave = VL_Propagations.RigorousPlaneInterfaceOperator(singleWave, coating, coatingOrientation, mediumAfterInterface,
                                                                                                returnTransmittedField, accuracyFactor);

                retval.Add(propagatedWave);
            }

            return retval;
        }

        #endregion


        #region FMM methods

        #region 1D

        /// <summary>
        /// This method rigorously calculates the propagation of an electromagnetic field through a grating or, more generally speaking, a stratified periodic medium. 
        /// The stratified periodic medium consists of one or more material layers, each of which, may have a periodic dielectric constant profile in x-direction.
        /// The material's profile properties can be formulated by lateral grating, interface or layer wrappers.
        /// The grating geometries are assumed to be infinite in y-direction.
        /// </summary>
        /// <param name="structureDescription">2D grating structure provided by the gratingWrapperList. Method then retrieves homogenous layers. For 3D structures, see overloaded method.</param>
        /// <param name="mediumInFront">Homogenous medium before the considered periodic structure</param>
        /// <param name="mediumBehind">Homogenous medium behind the considered periodic structure</param>
        /// <param name="incidentDirection">Determines the direction of incident energy flow as a pure real 3D norm vector</param>
        /// <param name="jonesVector">The jonesVector specifies the polarization state of the incident light.
        ///     Jones vector (plane wave) = [ ( E_x , E_y )^T ], where T denotes the transpose operator. </param>
        /// <param name="wavelength">Determines the vacuum wavelength of the input light in meter.</param>
        /// <param name="minimumDiffractionOrder">The lowest diffraction order calculated and shown in the numerical results.</param>
        /// <param name="maximumDiffractionOrder">The highest diffraction order calculated and shown in the numerical results.</param>
        /// <returns>Light field: Plane wave with plane iso phase surface</returns>
        [System.Obsolete("Instead, use the method overload which returns RigorousSimulationResult1D objects.")]
        public static RigorousSimulationResultsForPlaneWaveInput FourierModalMethod
                                                                (TransitionPointLayers2D structureDescription,
                                                                HomogeneousMedium mediumInFront,
                                                                HomogeneousMedium mediumBehind,
                                                                Vector3D incidentDirection,
                                                                VectorC jonesVector,
                                                                double wavelength,
                                                                int minimumDiffractionOrder, int maximumDiffractionOrder)
        {
            Complex refractiveIndexInFront = mediumInFront.GetComplexRefractiveIndex(wavelength);
            Complex refractiveIndexBehind = mediumBehind.GetComplexRefractiveIndex(wavelength);


            incidentDirection.Normalize();

            // This is the tangential wave vector of the incident wave, k0·n·(dx, dy), using the
            // real part of the front index. It is only correct because the direction was
            // normalized just above. For example, dx = 0.5, n = 1.5 and λ = 1e-6 m give about
            // 4.712e6 rad/m.
            VectorD tangentialFieldComponentVector = new VectorD(incidentDirection.X, incidentDirection.Y) * 2 * Math.PI * refractiveIndexInFront.Re / wavelength;

            return RigorousMethods.FourierModalMethod(refractiveIndexInFront, refractiveIndexBehind, structureDescription,
                                                tangentialFieldComponentVector, jonesVector, wavelength,
                                                minimumDiffractionOrder, maximumDiffractionOrder, CancellationToken.None);
        }

        /// <summary>
        /// This method rigorously calculates the propagation of an electromagnetic field through a grating or, more generally speaking, a stratified periodic medium. 
        /// The stratified periodic medium consists of one or more material layers, each of which, may have a periodic dielectric constant profile in x-direction.
        /// The material's profile properties can be formulated by lateral grating, interface or layer wrappers.
        /// The grating geometries are assumed to be infinite in y-direction.
        /// </summary>
        /// <param name="structureDescription">2D grating structure provided by the gratingWrapperList. Method then retrieves homogenous layers. For 3D structures, see overloaded method.</param>
        /// <param name="mediumInFront">Homogenous medium before the considered periodic structure</param>
        /// <param name="mediumBehind">Homogenous medium behind the considered periodic structure</param>
        /// <param name="incidentDirection">Determines the direction of incident energy flow as a pure real 3D norm vector</param>
        /// <param name="jonesVector">The jonesVector specifies the polarization state of the incident light.
        ///     Jones vector (plane wave) = [ ( E_x , E_y )^T ], where T denotes the transpose operator. </param>
        /// <param name="wavelength">Determines the vacuum wavelength of the input light in meter.</param>
        /// <param name="minimumDiffractionOrder">The lowest diffraction order calculated and shown in the numerical results.</param>
        /// <param name="maximumDiffractionOrder">The highest diffraction order calculated and shown in the numerical results.</param>
        public static void FourierModalMethod
                                                                (TransitionPointLayers2D structureDescription,
                                                                HomogeneousMedium mediumInFront,
                                                                HomogeneousMedium mediumBehind,
                                                                Vector3D incidentDirection,
                                                                VectorC jonesVector,
                                                                double wavelength,
                                                                int minimumDiffractionOrder, int maximumDiffractionOrder,
                                                                out RigorousSimulationResult1D transmissionResult, out RigorousSimulationResult1D reflectionResult,
                                                                CancellationToken? cancellationToken = null)
        {
                                                                    
            // A null token means the call cannot be cancelled.
            if (!cancellationToken.HasValue)
                cancellationToken = CancellationToken.None;

            Complex refractiveIndexInFront = mediumInFront.GetComplexRefractiveIndex(wavelength);


            // The constructor flag is true here and false in the 3D overload below. Keep it paired
            // with the structure type, because the results are cast to the matching 1D or 2D type
            // afterwards.
            var fmm = new FMMPropagationBase(true)
            {
                SpecifyEvanescentOrders = false,
                // The order count covers the larger magnitude of both limits, so negative minimum orders are calculated too.
                NumberOfEvanescentOrPropagatingOrders = new Vector(Math.Max(Math.Abs(minimumDiffractionOrder), Math.Abs(maximumDiffractionOrder)) * 2, 1)
            };

            var idealPlaneWaveData = new IdealPlaneWaveData(
                    wavelength, 
                    incidentDirection, 
                    RayTracingSupportFunction.Calculate3DFieldVectorFrom2D(jonesVector.X, jonesVector.Y, incidentDirection), 
                    mediumInFront);

            RigorousSimulationResultBase tResult, rResult;
            fmm.CalculateResults(
                            idealPlaneWaveData,
                            mediumInFront, mediumBehind, structureDescription,
                            cancellationToken.Value, out tResult, out rResult);

            // These casts assume the solver returns 1D results for a 2D layer structure. Any other
            // result type throws InvalidCastException.
            transmissionResult = (RigorousSimulationResult1D)tResult;
            reflectionResult = (RigorousSimulationResult1D)rResult;

        }

        #endregion

        #region 2D

        /// <summary>
        /// This method rigorously calculates the propagation of an electromagnetic field through a grating or, more generally speaking, a stratified periodic medium. 
        /// The stratified periodic medium consists of one or more material layers, each of which, may have a periodic dielectric constant profile in x- and y-direction.
        /// The material's profile properties can be formulated by lateral grating, interface or layer wrappers.
        /// </summary>
        /// <param name="structureDescription">3D grating structure. Method then retrieves homogenous layers. For 2D structures, see overloaded method.</param>
        /// <param name="mediumInFront">Homogenous medium before the considered periodic structure</param>
        /// <param name="mediumBehind">Homogenous medium behind the considered periodic structure</param>
        /// <param name="incidentDirection">Determines the direction of incident energy flow as a pure real 3D norm vector</param>
        /// <param name="jonesVector">The jonesVector specifies the polarization state of the incident light.
        ///     Jones vector (plane wave) = [ ( E_x , E_y )^T ], where T denotes the transpose operator. </param>
        /// <param name="wavelength">Determines the vacuum wavelength of the input light in meter.</param>
        /// <param name="minimumDiffractionOrder">The lowest diffraction order calculated and shown in the numerical results.</param>
        /// <param name="maximumDiffractionOrder">The highest diffraction order calculated and shown in the numerical results.</param>
        public static void FourierModalMethod
                                                              (TransitionPointLayers3D structureDescription,
                                                              HomogeneousMedium mediumInFront, HomogeneousMedium mediumBehind,
                                                              Vector3D incidentDirection,
                                                              VectorC jonesVector,
                                                              double wavelength,
                                                              Vector minimumDiffractionOrder, Vector maximumDiffractionOrder,
                                                              out RigorousSimulationResult2D transmissionResult, out RigorousSimulationResult2D reflectionResult,
                                                              CancellationToken? cancellationToken = null)
        {

            if (!cancellationToken.HasValue)
                cancellationToken = CancellationToken.None;

            Complex refractiveIndexInFront = mediumInFront.GetComplexRefractiveIndex(wavelength);


            var fmm = new FMMPropagationBase(false)
            {
                SpecifyEvanescentOrders = false,
                // As in the 1D overload, the larger magnitude of both limits sets the count in each direction.
                NumberOfEvanescentOrPropagatingOrders = new Vector(Math.Max(Math.Abs(minimumDiffractionOrder.X), Math.Abs(maximumDiffractionOrder.X)) * 2, Math.Max(Math.Abs(minimumDiffractionOrder.Y), Math.Abs(maximumDiffractionOrder.Y)) * 2)
            };

            var idealPlaneWaveData = new IdealPlaneWaveData(
                    wavelength,
                    incidentDirection,
                    RayTracingSupportFunction.Calculate3DFieldVectorFrom2D(jonesVector.X, jonesVector.Y, incidentDirection),
                    mediumInFront);

            RigorousSimulationResultBase tSimRes, rSimRes;
            fmm.CalculateResults(
                            idealPlaneWaveData,
                            mediumInFront, mediumBehind, structureDescription,
                            cancellationToken.Value, out tSimRes, out rSimRes);

            transmissionResult = (RigorousSimulationResult2D)tSimRes;
            reflectionResult = (RigorousSimulationResult2D)rSimRes;
        }

        #endregion

        #region General incidence


        /// <summary>
        /// This method rigorously calculates the propagation of an electromagnetic field through a grating or, more generally speaking, a stratified periodic medium. 
        /// The stratified periodic medium consists of one or more material layers, each of which, may have a periodic dielectric constant profile in x-direction.
        /// The material's profile properties can be formulated by lateral grating, interface or layer wrappers.
        /// The grating geometries are assumed to be infinite in y-direction.
        /// </summary>
        /// <param name="structureDescription">2D grating structure provided by the gratingWrapperList. Method then retrieves homogenous layers. For 3D structures, see overloaded method.</param>
        /// <param name="mediumInFront">Homogenous medium before the considered periodic structure</param>
        /// <param name="mediumBehind">Homogenous medium behind the considered periodic structure</param>
        /// <param name="incidentField">Incident light field presented as ComplexAmplitude or HarmonicFieldSet. 
        ///                             The aperture size and defined propagation distances are not considered. If the light field is a ray-like beam, the central ray is considered only.</param>
        /// <param name="minimumCalculatedOrder">The lowest diffraction order calculated.</param>
        /// <param name="maximumCalculatedOrder">The highest diffraction order calculated.</param>
        /// <param name="minimumShownOrder">The lowest diffraction order shown in the ComplexAmplitude results.</param>
        /// <param name="maximumShownOrder">The highest diffraction order shown in the ComplexAmplitude results.</param>
        /// <param name="resultsForTransmission">Transmitted light</param>
        /// <param name="resultsForReflection">Reflected light</param>
        /// <param name="oversamplingFactor">Oversampling of embedding grid of transmitted and reflected fields.</param>
        /// <param name="embeddingFactor">Factor for enlarging the embedding grid of transmitted and reflected fields.</param>
        [System.Obsolete("Use FourierModalMethod_GeneralIncidence instead.")]
        public static void FourierModalMethod_ParabasalIncidence
                                                                (TransitionPointLayers2D structureDescription,
                                                                HomogeneousMedium mediumInFront, HomogeneousMedium mediumBehind,
                                                                ComplexAmplitude incidentField,
                                                                int minimumCalculatedOrder, int maximumCalculatedOrder,
                                                                int minimumShownOrder, int maximumShownOrder,
                                                                out ComplexAmplitude resultsForTransmission, out ComplexAmplitude resultsForReflection,
                                                                double oversamplingFactor = 1, double embeddingFactor = 1)
        {
            // This forwards to the general-incidence method, keeping the calculated and shown
            // order ranges and the grid factors unchanged.
            FourierModalMethod_GeneralIncidence(structureDescription, mediumInFront, mediumBehind,
                                            incidentField, minimumCalculatedOrder, maximumCalculatedOrder,
                                            minimumShownOrder, maximumShownOrder, new Vector(1, 1), out resultsForTransmission, out resultsForReflection,
                                            oversamplingFactor, embeddingFactor);
        }

        #endregion

        /// <summary>
        /// Converts a rigorous simulation result into a normal ComplexAmplitude.
        /// </summary>
        /// <param name="rigorousSimulationResults">1-D or 2-D results including specified orders only. Overloaded to also process RigorousSimulationResultsForPlaneWaveInput.</param>
        /// <param name="oversamplingFactor">The higher the factor, the higher the oversampling.</param>
        /// <param name="numberOfPeriods">Number of repetitions. Set to zero, if only interested in the periodicity pattern.</param>
        /// <param name="returnOnedimensionalField">Set to true if the 1D result is to be returned.</param>
        /// <param name="sampleLinearPhase">Set to true if the linear phase is to be multiplied onto the grid. The analytical expression of the linear phase will be set to zero.</param>
        /// <param name="applyEvanescentFieldFilter">Set to true if a filter should be used to get rid of numerically slightly negative eigenvalues. Recommended for propagation AFTER the structure.</param>
        /// <param name="distance">Only for near field calculations. Gives the distance between the structure and the calculation point.</param>
        /// <returns>Object of type ComplexAmplitude containing the electromagnetic near field behind the periodic structure.</returns>
        public static ComplexAmplitude RayleighExpansionPropagation(RigorousSimulationResultBase rigorousSimulationResults, double oversamplingFactor, int numberOfPeriods, bool returnOnedimensionalField = true,
                                                                            bool sampleLinearPhase = true, bool applyEvanescentFieldFilter = false, double distance = 0)
        {
            // This is a pure forward. A distance of 0 gives the field directly behind the
            // structure.
            return RigorousSimulationResultBase.ConvertRigorousSimulationResultToNearField(rigorousSimulationResults, oversamplingFactor, numberOfPeriods, returnOnedimensionalField,
                                                                                    sampleLinearPhase, applyEvanescentFieldFilter, distance);
        }

        #endregion

        #region AdditionalTools

        /// <summary>
        /// Calculates the intersection of a ray with a profile height surface. Returns true if an intersection was found.
        /// </summary>
        /// <param name="surface"></param>
        /// <param name="position">Position of the ray before hitting the surface</param>
        /// <param name="direction">Direction of the ray before hitting the profile boundary</param>
        /// <param name="intersection">Intersection point of the ray with the profile boundary</param>
        /// <returns>True profile boundary contains an intersection with the ray</returns>
        public static bool FindIntersection(ProfileHeightInterface surface, Vector3D position, Vector3D direction,
                                            out Vector3D intersection)
        {
            // Vectorized search mode is used. The result reports whether any intersection was
            // found, and the point is only meaningful when it returns true.
            var inSearch = new IntersectionSearchWrapper(surface, IntersectionSearchMode.Vectorized);

            return inSearch.EvaluateIntersection(position, direction, out intersection);
        }

        /// <summary>
        /// Calculates the electric-field Fresnel coefficients, expressed as 2x2 matrix, for a reflection process at a given profile boundary point, given incident direction and surface normal direction.
        /// Uses the local coordinate system.
        /// </summary>
        /// <param name="incidentDirection">Incident direction of the non-polarized plane wave (pure real).</param>
        /// <param name="surface">Profile height interface</param>
        /// <param name="positionOnInterface">Position on interface</param>
        /// <param name="mediumBeforeSurface">Medium in which the wave is coming from</param>
        /// <param name="mediumAfterSurface">Newly occurring medium</param>
        /// <param name="wavelength">Wavelength of the electromagnetic wave in vacuum</param>
        /// <returns>Fresnel coefficients as 2x2 matrix field.</returns>
        public static Matrix2x2C CalculateFresnelCoefficientsReflection(Vector3D incidentDirection, ProfileHeightInterface surface, VectorD positionOnInterface,
                                                                        HomogeneousMedium mediumBeforeSurface, HomogeneousMedium mediumAfterSurface, double wavelength)
        {
            return CalculateAllFresnelCoefficients(incidentDirection, surface, positionOnInterface, mediumBeforeSurface, mediumAfterSurface, wavelength).fresnelCoeffReflection;
        }

        /// <summary>
        /// Calculates the electric-field Fresnel coefficients, expressed as 2x2 matrix, for a transmission process at a given profile boundary point, given incident direction and surface normal direction.
        /// Uses the local coordinate system.
        /// </summary>
        /// <param name="incidentDirection">Incident direction of the non-polarized plane wave (pure real).</param>
        /// <param name="surface">Profile height interface</param>
        /// <param name="positionOnInterface">Position on interface</param>
        /// <param name="mediumBeforeSurface">Medium in which the wave is coming from</param>
        /// <param name="mediumAfterSurface">Newly occurring medium</param>
        /// <param name="wavelength">Wavelength of the electromagnetic wave in vacuum</param>
        /// <returns></returns>
        public static Matrix2x2C CalculateFresnelCoefficientsTransmission(Vector3D incidentDirection, ProfileHeightInterface surface, VectorD positionOnInterface,
                                                                          HomogeneousMedium mediumBeforeSurface, HomogeneousMedium mediumAfterSurface, double wavelength)
        {
            return CalculateAllFresnelCoefficients(incidentDirection, surface, positionOnInterface, mediumBeforeSurface, mediumAfterSurface, wavelength).fresnelCoeffTransmission;
        }


        /// <summary>
        /// Calculates both the reflection and transmission Fresnel coefficients, expressed as 2x2 matrix, for corresponding processes
        /// at a given profile boundary point, given incident direction and surface normal direction.
        /// Uses the local coordinate system.
        /// </summary>
        /// <param name="incidentDirection">Incident direction of the non-polarized plane wave (pure real).</param>
        /// <param name="surface">Profile height interface</param>
        /// <param name="positionOnInterface">Position on interface</param>
        /// <param name="mediumBeforeSurface">Medium in which the wave is coming from</param>
        /// <param name="mediumAfterSurface">Newly occurring medium</param>
        /// <param name="wavelength">Wavelength of the electromagnetic wave in vacuum</param>
        /// <returns>Fresnel coefficients as 2x2 matrix fields.</returns>
        public static (Matrix2x2C fresnelCoeffTransmission,   Matrix2x2C fresnelCoeffReflection  )
                    CalculateAllFresnelCoefficients(Vector3D incidentDirection, ProfileHeightInterface surface, VectorD positionOnInterface,
                                                                    HomogeneousMedium mediumBeforeSurface, HomogeneousMedium mediumAfterSurface, double wavelength)
        {
            // Both matrices start as identity scaling. When the normal already equals the z axis,
            // no rotation is applied, and the later product reduces to the local Fresnel
            // coefficients alone.
            Matrix2x2C fresnelCoeffReflection  = new Matrix2x2C(Complex.c_1);
            Matrix2x2C fresnelCoeffTransmission = new Matrix2x2C(Complex.c_1);
            Complex refractiveIndexBefore = mediumBeforeSurface.GetComplexRefractiveIndex(wavelength);
            Complex refractiveIndexAfter = mediumAfterSurface.GetComplexRefractiveIndex(wavelength);
            Vector3D surfaceNormal = surface.CalculateNormalVector(positionOnInterface);
            Vector3D copyOfIncidentDirection = incidentDirection;
            copyOfIncidentDirection.Normalize();

            Quaternion rotationFromSimulationCSToLocalCS = Quaternion.Identity;

            // if the surface normal vector does not match the z-coordinate axis
            if (NumericalChecks.AreInequal(surfaceNormal, Vector3D.UnitVectorZ))
            {
                // The conjugate of the base built on the normal maps simulation coordinates into
                // the local system. Its own conjugate is used later to map back.
                rotationFromSimulationCSToLocalCS = CoordinateSystemBaseVectors.GetDefinedSystemBaseForZVector(surfaceNormal).Quaternion.Conjugate;

                fresnelCoeffReflection = RayTracingSupportFunction.CalculateFieldScalingMatrixIntoOtherCS(fresnelCoeffReflection, incidentDirection,
                                                                                                  rotationFromSimulationCSToLocalCS);
                fresnelCoeffTransmission = RayTracingSupportFunction.CalculateFieldScalingMatrixIntoOtherCS(fresnelCoeffTransmission, incidentDirection,
                                                                                                  rotationFromSimulationCSToLocalCS);

                copyOfIncidentDirection = rotationFromSimulationCSToLocalCS * copyOfIncidentDirection;
            }


            // This is the wave vector in the local system whose z axis is the surface normal. Its
            // x and y parts are the tangential components, which are conserved across the boundary
            // and drive the Fresnel calculation. For example, direction (0.5, 0, 0.866), n = 1.5
            // and λ = 1e-6 m give an x component of about 4.712e6 rad/m.
            Vector3D waveVector = copyOfIncidentDirection * 2 * Math.PI * refractiveIndexBefore.Re / wavelength;
            var tangentialFieldComponentVector = new VectorD(waveVector.X, waveVector.Y);


            // Check if there is a coating
            bool coatingIsInFront = true;
            if ((surface as OpticalInterface).Coating != null)
            {
                // The coating side is decided from the two base materials. It stays on the front
                // when no coating is present.
                coatingIsInFront = CoatingSupportFunctions.ApplyCoatingOnFront(surface,
                                                           mediumAfterSurface.BaseMaterial,
                                                           mediumBeforeSurface.BaseMaterial);
            }

            // The factor is 1 when there is no coating or when the coating is not a
            // StandardCoating. Otherwise it is evaluated at this position, normal and profile
            // height.
            var hertzKnudsenFactor = (surface as OpticalInterface).Coating == null ? 1 :
                                      ((surface as OpticalInterface).Coating as StandardCoating) is StandardCoating stdCoating ? stdCoating.GetHertzKnudsenFactor(positionOnInterface, surfaceNormal, surface.ProfileHeight(positionOnInterface))
                                                                                                                               : 1;
            
            // Fresnel matrices are scaling matrices from p- and s-pol plane into local CS
            Matrix2x2C localFresnelCoeffTransmission, localFresnelCoeffReflection;
            InterfaceInteractionSupportFunctions.CalculateFresnelCoefficients2x2Matrix_BoundaryOperator(
                                                    tangentialFieldComponentVector,
                                                    (surface as OpticalInterface).Coating,
                                                    coatingIsInFront,
                                                    refractiveIndexBefore,
                                                    mediumAfterSurface.GetComplexRefractiveIndex(wavelength),
                                                    wavelength, out localFresnelCoeffTransmission, out localFresnelCoeffReflection,
                                                    hertzKnudsenFactor);

            // Scale it into global CS
            double k2 = 2 * Math.PI * refractiveIndexAfter.Re / wavelength;
            Vector3D transmittedWaveVector = new Vector3D(
                                                        tangentialFieldComponentVector.X, 
                                                        tangentialFieldComponentVector.Y, 
                                                        Math.Sqrt(k2 * k2 - tangentialFieldComponentVector.Norm())) / k2;

            // This multiplies the local Fresnel matrix onto the rotation-aware scaling matrix from
            // above. The result is then rotated back with the conjugate quaternion, so the
            // returned matrices are expressed in the simulation coordinate system again. The
            // reflection matrix is rotated back with the reflected wave (local incident direction
            // with its z part reversed), the transmission matrix with the transmitted wave.
            fresnelCoeffReflection = RayTracingSupportFunction.CalculateFieldScalingMatrixIntoOtherCS(localFresnelCoeffReflection * fresnelCoeffReflection, new Vector3D(copyOfIncidentDirection.X, copyOfIncidentDirection.Y, -copyOfIncidentDirection.Z), rotationFromSimulationCSToLocalCS.Conjugate);

            fresnelCoeffTransmission = RayTracingSupportFunction.CalculateFieldScalingMatrixIntoOtherCS(localFresnelCoeffTransmission * fresnelCoeffTransmission, transmittedWaveVector, rotationFromSimulationCSToLocalCS.Conjugate);
            

            // The tuple order is transmission first, then reflection. The two single-result
            // wrappers pick the matching member by name.
            return (fresnelCoeffTransmission, fresnelCoeffReflection);
        }



        /// <summary>
        /// Calculates the direction of reflection for a given incident direction, a profile height surface and a position on this surface.
        /// </summary>
        /// <param name="incidentDirection">Direction of the incidence ray (not normalized).</param>
        /// <param name="surface">Surface reflecting incident ray.</param>
        /// <param name="positionOnInterface">Position of ray intersection on surface.</param>
        /// <returns>Normed reflection direction.</returns>
        public static Vector3D CalculateReflectedDirection(Vector3D incidentDirection, 
                                                           ProfileHeightInterface surface,                                                           
                                                           VectorD positionOnInterface)
        {
            // The direction is normalized before the normal is evaluated, so callers may pass any
            // length.
            incidentDirection.Normalize();
            Vector3D surfaceNormal = surface.CalculateNormalVector(positionOnInterface);

            return PlaneWavePropagationSupport.CalculateReflectedPlaneWaveDirection(incidentDirection, surfaceNormal);
        }

        /// <summary>
        /// Calculates the direction of refraction for a given incident direction, a profile height surface and a position on this surface.
        /// If a total reflection occurs, the direction is not defined (is not evaluable) and the corresponding boolean is set to false.
        /// </summary>
        /// <param name="incidentDirection">Direction of the incidence ray (not normalized).</param>
        /// <param name="surface">Surface reflecting incident ray.</param>
        /// <param name="positionOnInterface">Position of ray intersection on surface.</param>
        /// <param name="refractiveIndexBefore">Complex refractive index of medium before surface.</param>
        /// <param name="refractiveIndexAfter">Complex refarctive index of medium behind surface.</param>
        /// <param name="isTotalReflection">informs whether a total reflection occurs. If true, the transmitted direction is not defined.</param>
        /// <returns>Direction of refraction (normed).</returns>
        public static Vector3D CalculateRefractedDirection(Vector3D incidentDirection,
                                                          ProfileHeightInterface surface,                                                          
                                                          VectorD positionOnInterface,
                                                          Complex refractiveIndexBefore, Complex refractiveIndexAfter,
                                                          out bool isTotalReflection)
        {
            incidentDirection.Normalize();
            Vector3D surfaceNormal = surface.CalculateNormalVector(positionOnInterface);

            // When total reflection occurs, the returned direction is not defined, and the flag
            // must be checked first.
            return PlaneWavePropagationSupport.CalculateRefractedPlaneWaveDirection(incidentDirection, surfaceNormal, refractiveIndexBefore, refractiveIndexAfter, out isTotalReflection);
        }

        /// <summary>
        /// Calculates the order of diffraction for a given angle of incidence, a profile height surface and a position on this surface. 
        /// Uses the grating periodicity (one-dimensional).
        /// </summary>
        /// <param name="incidentDirection">Direction of the incidence ray (not normalized).</param>
        /// <param name="refractiveIndex">Complex refractive index of surrounding media.</param>
        /// <param name="orderNumber">Used diffraction order of grating (integer).</param>
        /// <param name="period">Vector giving grating period. Add the directions too, if you want to use more than simple gratings. Otherwise, put a zero in the corrisponding place.</param>
        /// <param name="wavelength">Wavelenght of the electromagnetic wave in vacuuum.</param>
        /// <returns>Direction of diffraction (normed).</returns>
        public static Vector3D CalculateDiffractedDirectionReflection(Vector3D incidentDirection, Complex refractiveIndex, 
                                                                      Vector orderNumber, VectorD period, double wavelength)
        {
            // Reflection uses the same index on both sides, and false selects the reflected
            // branch. Only the real part of the result is kept before normalizing.
            var retval = GratingSupport.GratingEquationLocalCS(incidentDirection, orderNumber, period, refractiveIndex, refractiveIndex, wavelength, false).Re;

            retval.Normalize();

            return retval;
        }

        /// <summary>
        /// Calculates the order of diffraction for a given angle of incidence, a profile height surface and a position on this surface. 
        /// Uses the grating periodicity (one-dimensional).
        /// </summary>
        /// <param name="incidentDirection">Direction of the incidence ray (not normalized).</param>
        /// <param name="refractiveIndex">Complex refractive index of surrounding media.</param>
        /// <param name="orderNumber">Used diffraction order of grating (integer).</param>
        /// <param name="period">Grating period (in x-direction).</param>
        /// <param name="wavelength">Wavelenght of the electromagnetic wave in vacuuum.</param>
        /// <returns>Direction of diffraction (normed).</returns>
        public static Vector3D CalculateDiffractedDirectionReflection(Vector3D incidentDirection, Complex refractiveIndex, 
                                                                      int orderNumber, double period, double wavelength)
        {
            // An infinite period in y makes that grating vector component zero, so only x
            // diffracts. The y order is set to 0 to match.
            return CalculateDiffractedDirectionReflection(incidentDirection, refractiveIndex, new Vector(orderNumber, 0), new VectorD(period, double.PositiveInfinity), wavelength);
        }

        /// <summary>
        /// Calculates the order of diffraction for a given angle of incidence, a profile height surface and a position on this surface. 
        /// Uses the grating periodicity (one-dimensional).
        /// </summary>
        /// <param name="incidentDirection">Direction of the incidence ray (not normalized).</param>
        /// <param name="refractiveIndexBefore">Complex refractive index of medium before surface.</param>
        /// <param name="refractiveIndexAfter">Complex refractive index of medium after surface.</param>
        /// <param name="orderNumber">Used diffraction order of grating (integer).</param>
        /// <param name="period">Grating period (in x-direction).</param>
        /// <param name="wavelength">Wavelenght of the electromagnetic wave in vacuuum.</param>
        /// <returns>Direction of diffraction (normed).</returns>
        public static Vector3D CalculateDiffractedDirectionTransmission(Vector3D incidentDirection, Complex refractiveIndexBefore, Complex refractiveIndexAfter,
                                                                      Vector orderNumber, VectorD period, double wavelength)
        {
            // True selects the transmitted branch, using the separate indices before and after the
            // grating.
            var retval = GratingSupport.GratingEquationLocalCS(incidentDirection, orderNumber, period, refractiveIndexBefore, refractiveIndexAfter, wavelength, true).Re;

            retval.Normalize();

            return retval;
        }

        /// <summary>
        /// Calculates the order of diffraction for a given angle of incidence, a profile height surface and a position on this surface. 
        /// Uses the grating periodicity (one-dimensional).
        /// </summary>
        /// <param name="incidentDirection">Direction of the incidence ray (not normalized).</param>
        /// <param name="refractiveIndexBefore">Complex refractive index of medium before surface.</param>
        /// <param name="refractiveIndexAfter">Complex refractive index of medium after surface.</param>
        /// <param name="orderNumber">Used diffraction order of grating (integer).</param>
        /// <param name="period">Grating period (in x-direction).</param>
        /// <param name="wavelength">Wavelenght of the electromagnetic wave in vacuuum.</param>
        /// <returns>Direction of diffraction (normed).</returns>
        public static Vector3D CalculateDiffractedDirectionTransmission(Vector3D incidentDirection, Complex refractiveIndexBefore, Complex refractiveIndexAfter,
                                                                      int orderNumber, double period, double wavelength)
        {
            // As in the reflection overload, an infinite y period with order 0 reduces this to a
            // grating periodic in x only.
            return CalculateDiffractedDirectionTransmission(incidentDirection, refractiveIndexBefore, refractiveIndexAfter, new Vector(orderNumber, 0), new VectorD(period, double.PositiveInfinity), wavelength);
        }
        #endregion
    }
}
