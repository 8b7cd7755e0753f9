using System;

using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.RigorousAnalysis;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.Propagation;
using VirtualLabAPI.Core.FreeSpacePropagation;
using VirtualLabAPI.Core.TransitionPointLayers;

namespace VirtualLab.Programming
{
    /// <summary>
    /// This c# class contains methods that correspond to the free space propagation operators within VirtualLab
    /// </summary>
    public static partial class VL_Propagations
    {
        #region GLO

        /// <summary>
        /// Calculates the electromagnetic field after free-space propagation of a certain propagation distance via the Geometrical Optics Operator.
        /// </summary>
        /// <param name="field">Input field of type ComplexAmplitude or HarmonicFieldsSet</param>
        /// <param name="propagationDistance">Positive/negative propagation distance in meter</param>
        /// <param name="approximationLevel">As geometric-optical calculations rely on approximations, derivatives of the phases might be calculated ignoring higher-order terms</param>
        /// <param name="accuracyFactorChannels">Allows weakening (values>1) or strengthen (values less than 1) the channel accuracy</param>
        /// <param name="accuracyFactorRays">Allows weakening (values>1) or strengthen (values less than 1) the ray accuracy</param>
        /// <returns>propagated field</returns>
        public static ComplexAmplitude GeometricalOpticsOperator(ComplexAmplitude field, double propagationDistance,
                                                PhaseDerivativeApproximationLevel approximationLevel = PhaseDerivativeApproximationLevel.SecondDerivatives,
                                                double accuracyFactorChannels = 1, double accuracyFactorRays = 1)
        {
            if (field == null)
                throw new ArgumentException(string.Format(noFieldErrorMessage, "Geometrical Optics"));

            // if there is linear phase, multiply it on sampled data and set analytic part to zero
            field = sampleLinearPhase(field);

            //Determine refractive index
            Complex refractiveIndex = field.EmbeddingMedium.GetComplexRefractiveIndex(field.Wavelength);

            // Each sample is moved along its local direction, which is taken from the phase gradient.
            return ElementaryFieldScalingPropagationOperators.GeometricalOpticsPropagation(field, propagationDistance, refractiveIndex,
                                                                                           approximationLevel, accuracyFactorChannels, accuracyFactorRays);
        }

        #endregion

        #region General incidence

        /// <summary>
        /// This method rigorously calculates the propagation of an electromagnetic field through a grating or, more generally speaking, a stratified periodic medium. 
        /// The stratified periodic medium consists of one or more material layers, each of which, may have a periodic dielectric constant profile in x-direction.
        /// The incident field is decomposed into its plane waves; each of them is split into the diffraction orders of the structure.
        /// The grating geometries are assumed to be infinite in y-direction.
        /// </summary>
        /// <param name="structureDescription">2D grating structure provided by the gratingWrapperList. Method then retrieves homogenous layers.</param>
        /// <param name="mediumInFront">Homogenous medium before the considered periodic structure</param>
        /// <param name="mediumBehind">Homogenous medium behind the considered periodic structure</param>
        /// <param name="incidentField">Incident light field presented as ComplexAmplitude.</param>
        /// <param name="minimumCalculatedOrder">The lowest diffraction order calculated.</param>
        /// <param name="maximumCalculatedOrder">The highest diffraction order calculated.</param>
        /// <param name="minimumShownOrder">The lowest diffraction order shown in the ComplexAmplitude results.</param>
        /// <param name="maximumShownOrder">The highest diffraction order shown in the ComplexAmplitude results.</param>
        /// <param name="spectralSamplingStep">The orders are calculated rigorously for every n-th plane wave of the incident spectrum (in x and y) and reused for the plane waves in between.</param>
        /// <param name="resultsForTransmission">Transmitted light</param>
        /// <param name="resultsForReflection">Reflected light</param>
        /// <param name="oversamplingFactor">Oversampling of embedding grid of transmitted and reflected fields.</param>
        /// <param name="embeddingFactor">Factor for enlarging the embedding grid of transmitted and reflected fields.</param>
        public static void FourierModalMethod_GeneralIncidence
                                                                (TransitionPointLayers2D structureDescription,
                                                                HomogeneousMedium mediumInFront, HomogeneousMedium mediumBehind,
                                                                ComplexAmplitude incidentField,
                                                                int minimumCalculatedOrder, int maximumCalculatedOrder,
                                                                int minimumShownOrder, int maximumShownOrder,
                                                                Vector spectralSamplingStep,
                                                                out ComplexAmplitude resultsForTransmission, out ComplexAmplitude resultsForReflection,
                                                                double oversamplingFactor = 1, double embeddingFactor = 1)
        {
            if (incidentField == null)
                throw new ArgumentException(string.Format(noFieldErrorMessage, "Fourier Modal Method"));

            // if there is linear phase, multiply it on sampled data and set analytic part to zero
            incidentField = sampleLinearPhase(incidentField);

            RigorousMethods.FourierModalMethodForGeneralIncidence(structureDescription, mediumInFront, mediumBehind, incidentField,
                                                              minimumCalculatedOrder, maximumCalculatedOrder,
                                                              minimumShownOrder, maximumShownOrder, spectralSamplingStep,
                                                              oversamplingFactor, embeddingFactor,
                                                              out resultsForTransmission, out resultsForReflection);
        }

        #endregion
    }
}
