using System;
using System.Collections.Generic;
using VirtualLabAPI.Core;
using VirtualLabAPI.Core.BasicFunctions;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.GeometryDescription;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.TransitionPointLayers;

namespace VirtualLab.Programming
{
    /// <summary>
    /// Functions for creating and modifying optical structures, as they can be created by using the blocks
    /// of the System section. In addition, structures will be selectively discretized in z according to the
    /// given functions according to e.g. accuracy levels.
    /// </summary>
    public static class VL_Structures
    {
        #region Generation of transition point layers

        /// <summary>
        /// Function returns a (2D) transition point layers instance based on a given optical stack. Stack will be oversampled in dimension x
        /// according to associated accuracy value (see <paramref name="accuracyTPL"/>).
        /// In addition, a homogenous medium has to be defined in front of the stack and a homogenous medium after the stack.
        /// These media are effectively used during calculation, i.e. they are replacing the input and output side of the defined
        /// stack.
        /// </summary>
        /// <param name="stackToConvert">Optical stack to convert.</param>
        /// <param name="mediumInfront">Medium (homogenous) which is assumed to be in front of the defined stack.</param>
        /// <param name="mediumBehind">Medium (homogenous) which is assumed to be behind the defined stack.</param>
        /// <param name="wavelength">Wavelength for which the stack will be converted to layers.</param>
        /// <param name="accuracyTPL">Accuracy level which is expected to be used when numerically calculating (refractive index)
        /// derivatives for defining tilting angles of approximated cylindrical wavefronts.</param>
        /// <param name="reverseLayers">If set to <c>true</c> the interfaces defined in the stack are considered to be
        /// reversely arranged.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public static TransitionPointLayers2D GenerateTransitionPointLayers2DFromStack(
            OpticalStack stackToConvert, HomogeneousMedium mediumInfront, HomogeneousMedium mediumBehind,
            double wavelength, double accuracyTPL = 1, bool reverseLayers = false,
            System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?))
        {
            // rectangular (one dimension) domain for conversion to transition point layers
            RectangleD coordinateDomain = RectangleD.RectangleDFromCenter(new VectorD(0, 0), new VectorD(stackToConvert.PeriodOneD, 0));

            #region Define media sequence

            // According to definition of TPL sequence of interfaces is always [medium before layer, layer1, layer2, ..., medium after layer]
            if (reverseLayers == true)
            {
                // The stack passed in is modified: its outer media are overwritten and stay
                // replaced after the call returns.
                stackToConvert.MediumAfter = mediumInfront;
                stackToConvert.MediumBefore = mediumBehind;
            }
            else
            {
                // Setting both media before reading the interface sequence is required, because
                // the sequence starts with MediumBefore and ends with MediumAfter.
                stackToConvert.MediumAfter = mediumBehind;
                stackToConvert.MediumBefore = mediumInfront;
            }

            // Must follow the media assignment; reading it earlier would give the sequence with
            // the stack's previous outer media.
            List<InterfaceMedium> interfaceMedia = stackToConvert.GetInterfaceMediaSequenceOfStack(true);

            #endregion

            // A 2D conversion: the domain spans only PeriodOneD in x and has zero extent in y,
            // matching thicknessY of 0. The same accuracy value drives both sampling and the tilt
            // derivatives.
            return new TransitionPointsGenerator(interfaceMedia, coordinateDomain)
                .GenerateTransitionPoints2D(true, 0, wavelength, true, accuracyTPL, 1, true, accuracyTPL,
                thicknessY: 0, setTilts: true, reverseLayers, cancellationToken != null ? (System.Threading.CancellationToken)cancellationToken : System.Threading.CancellationToken.None);
        }

        /// <summary>
        /// Function returns a (3D) transition point layers instance based on a given optical stack.
        /// In addition, a homogenous medium has to be defined in front of the stack and a homogenous medium after the stack.
        /// These media are effectively used during calculation, i.e. they are replacing the input and output side of the defined
        /// stack.
        /// </summary>
        /// <param name="stackToConvert">Optical stack to convert.</param>
        /// <param name="mediumInfront">Medium (homogenous) which is assumed to be in front of the defined stack.</param>
        /// <param name="mediumBehind">Medium (homogenous) which is assumed to be behind the defined stack.</param>
        /// <param name="wavelength">Wavelength for which the stack will be converted to layers.</param>
        /// <param name="accuracyTPL">Accuracy level which is expected to be used when numerically calculating (refractive index)
        /// derivatives for defining tilting angles of approximated cylindrical wavefronts.</param>
        /// <param name="reverseLayers">If set to <c>true</c> the interfaces defined in the stack are considered to be
        /// reversely arranged.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public static TransitionPointLayers3D GenerateTransitionPointLayers3DFromStack(
            OpticalStack stackToConvert, HomogeneousMedium mediumInfront, HomogeneousMedium mediumBehind,
            double wavelength, double accuracyTPL = 1, bool reverseLayers = false,
            System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?))
        {

            // A null token is mapped to CancellationToken.None so the generator always receives a
            // non-nullable token.
            var specificCancellationToken = cancellationToken != null ? (System.Threading.CancellationToken)cancellationToken : System.Threading.CancellationToken.None;

            #region Define media sequence

            // According to definition of TPL sequence of interfaces is always [medium before layer, layer1, layer2, ..., medium after layer]
            if (reverseLayers == true)
            {
                // As in the 2D case, the caller's stack is changed in place and the media are
                // swapped when the layers are reversed.
                stackToConvert.MediumAfter = mediumInfront;
                stackToConvert.MediumBefore = mediumBehind;
            }
            else
            {
                stackToConvert.MediumAfter = mediumBehind;
                stackToConvert.MediumBefore = mediumInfront;
            }

            // Read only after both media are set, so the sequence reflects the chosen orientation.
            var interfaceMedia = stackToConvert.GetInterfaceMediaSequenceOfStack(true);

            #endregion

            // stack is in plane; define rectangular domain for conversion to transition point layers
            RectangleD planeToConvert = RectangleD.RectangleDFromCenter(new VectorD(0, 0), stackToConvert.Period);
            // The domain covers one full period of the stack in both transverse directions,
            // centred at the origin.
            TransitionPointsGenerator generator = new TransitionPointsGenerator(interfaceMedia, planeToConvert);
            // Overwritten by the out argument below; the initial empty list is never used by the
            // result.
            List<double> specifiedPoints = new List<double>();

            // The layers run forward unless they are reversed; the specified layer positions
            // returned by the generator are kept in the result.
            return new TransitionPointLayers3D(generator.GenerateTransitionPoints3D(wavelength, doLayersRefractAtInterfaces: true, accuracy: accuracyTPL,
                    applyAccuracyToDistance: true, setTilts: true, accuracyTilt: accuracyTPL, offsetGlobal: new VectorD(), forwardDirection: !reverseLayers, specificCancellationToken, specifiedPoints: out specifiedPoints),
                    specifiedTansitionPointLayers: specifiedPoints);
        }

        #endregion

        #region Apply boundary response

        /// <summary>
        /// Function applies a given (spatially variable) boundary response to a given harmonic complex amplitude.
        /// </summary>
        /// <param name="incidentField">Incident field to which the given boundary response will be applied.</param>
        /// <param name="boundaryResponse">Boundary response (e.g. as result of an aperture modeling considering spatially
        /// variable absorption and phase distortions).</param>
        /// <param name="samplingDistance">Distance between sampling points of incident field and boundary response.
        /// For result stability this parameter should not be smaller than half of the wavelength given in the incident field.</param>
        public static ComplexAmplitude ApplyBoundaryResponse(ComplexAmplitude incidentField, BoundaryResponseBase boundaryResponse, VectorD samplingDistance)
        {
            // Check if input is valid
            if (incidentField == null)
            {
                // Null inputs are reported as ArgumentException, not ArgumentNullException, so
                // callers catching the latter will not see these.
                throw new System.ArgumentException("No incident field given to which a boundary response can be applied.");
            }
            // Checked before any resampling so that no work is done for an incomplete call.
            if (boundaryResponse == null)
            {
                throw new System.ArgumentException("No boundary response given.");
            }

            // Get transversal sampling parameters of the given harmonic complex amplitude
            var samplingParametersExtended = new SamplingParameters(new Vector(AdjustSampling
                .SamplingPointsFromSamplingDistance(samplingDistance.X, incidentField.SamplingParameters.Diameter.X,
                false, considerOversampling: true, false),
                AdjustSampling.SamplingPointsFromSamplingDistance(samplingDistance.Y,
                incidentField.SamplingParameters.Diameter.Y, false, considerOversampling: true, false)), samplingDistance);

            // Nearest-neighbour resampling onto the new grid keeps original sample values without
            // blending; the result is a new field that receives the response, leaving the incident
            // field unmodified by this loop.
            ComplexAmplitude resampledField = ComplexAmplitudeInterpolation.Interpolation(incidentField, samplingParametersExtended,
                new VectorD(0, 0), InterpolationMethod.NearestNeighbor);

            // Cycle on the rows and on the columns of specified amplitude
            for (int r = 0; r < samplingParametersExtended.SamplingPoints.Y; r++)
            {
                // Indexing is [column, row], so x varies fastest in the inner loop.
                for (int c = 0; c < samplingParametersExtended.SamplingPoints.X; c++)
                {
                    // The pixel position is converted to physical coordinates of the resampled
                    // grid, so the response is evaluated where each new sample lies.
                    VectorD localCoordinate = CoordinateTransformations.PointFromPixelToPhysicalCoordinates(
                        new VectorD(c, r), samplingParametersExtended, ComplexAmplitudePropertyWrapper.LocationFixation2D.TransversalPlane);
                    // locate on the 2D grid the point on the screen plane
                    resampledField[c, r, false] *= boundaryResponse.GetLocalBoundaryResponse(localCoordinate,
                        incidentField.Wavelength);  // first component
                    // Both field components get the same local factor; the response is queried
                    // twice with identical arguments.
                    if (incidentField.IsLocallyPolarized)
                    {
                        // if the incident field is polarized apply the transmission also to the second component
                        resampledField[c, r, true] *= boundaryResponse.GetLocalBoundaryResponse(localCoordinate,
                            incidentField.Wavelength);  // second component
                    }
                }
            }

            return resampledField;
        }
                
        /// <summary>
        /// Function applies a given (spatially variable) boundary response to a a set of given harmonic complex amplitudes.
        /// </summary>
        /// <param name="incidentField">Incident field to which the given boundary response will be applied.</param>
        /// <param name="boundaryResponse">Boundary response (e.g. as result of an aperture modeling considering spatially
        /// variable absorption and phase distortions).</param>
        /// <param name="samplingDistance">Distance between sampling points of incident field and boundary response.
        /// For result stability this parameter should not be smaller than half of the wavelength given in the incident field.</param>
        public static HarmonicFieldsSet ApplyBoundaryResponse(HarmonicFieldsSet incidentField, BoundaryResponseBase boundaryResponse, VectorD samplingDistance)
        {
            // A new set is built, so the input set keeps its fields; an empty input gives an empty
            // result.
            HarmonicFieldsSet resampledFields = new HarmonicFieldsSet();

            // Loop over all contained complex amplitudes
            for(int i = 0; i < incidentField.Count; i++)                
            {
                // Each field is resampled on its own diameter, so fields of different extent yield
                // grids of different size; null entries throw as in the single-field overload.
                resampledFields.Add(ApplyBoundaryResponse(incidentField[i], boundaryResponse,samplingDistance));
            }

            return resampledFields;
        }

        #endregion

    }
}
