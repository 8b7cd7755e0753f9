using System;
using System.Collections.Generic;
using VirtualLabAPI.Core.BasicFunctions;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.FieldRepresentations.FieldSubsets;
using VirtualLabAPI.Core.Common;
using static VirtualLabAPI.Core.Common.Globals;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.SupportFunctions;
using System.Threading;
using VirtualLabAPI.UI.DataVisualization;

namespace VirtualLab.Programming
{
    /// <summary>
    /// Summary description for VL_Fields
    /// </summary>
    public static class VL_Fields
    {
        internal static void CheckData(object data, string method, string dataDescription = "input field")
        {
            if (data == null)
            {
                // ArgumentException is thrown rather than ArgumentNullException. The text names
                // the caller and what was missing, for example "No input data given to the
                // ExtractComplexField method."
                throw new ArgumentException(string.Format("No {0} given to the {1} method.", dataDescription, method));
            }
        }

        /// <summary>
        /// Fourier transformation of the complex amplitude
        /// </summary>
        /// <param name="inputField">The input field.</param>
        /// The field is calculated in the spatial frequencies and can change a lot in dimensions and the sampling points.
        public static ComplexAmplitude FourierTransformation(ComplexAmplitude inputField)
        {
            // In case of no input data
            CheckData(inputField, "Fourier transform");

            // Clone first so the in-place transform leaves the caller's field unchanged.
            ComplexAmplitude outputData = (ComplexAmplitude)inputField.Clone();
            Transformations.Fourier_Physical(outputData);

            return outputData;
        }

        /// <summary>
        /// Fourier transformation of the complex amplitudes
        /// </summary>
        /// <param name="inputField">The input field.</param>
        /// The field is calculated in the spatial frequencies and can change a lot in dimensions and the sampling points.
        public static HarmonicFieldsSet FourierTransformation(HarmonicFieldsSet inputField)
        {
            // In case of no input data
            CheckData(inputField, "Fourier transform");

            // Each field is cloned before the in-place transform, as in the single-field overload,
            // so the input set is left untouched.
            ComplexAmplitude modifiedField;
            HarmonicFieldsSet harmonicFieldsSet = new HarmonicFieldsSet();
            for (int index = 0; index < inputField.Count; index++)
            {
                modifiedField = (ComplexAmplitude)inputField[index].Clone();
                Transformations.Fourier_Physical(modifiedField);
                harmonicFieldsSet.Add(modifiedField);
            }
            return harmonicFieldsSet;
        }

        /// <summary>
        /// Inverse Fourier transformation of the complex amplitude
        /// </summary>
        /// <param name="inputField">The input field.</param>
        /// The field is calculated in the spatial dimension and can change a lot in the dimensions and the sampling points.
        public static ComplexAmplitude InverseFourierTransformation(ComplexAmplitude inputField)
        {
            // In case of no input data
            CheckData(inputField, "inverse Fourier transform");

            // Cloned so the caller's field is not changed by the in-place inverse transform.
            ComplexAmplitude outputData = (ComplexAmplitude)inputField.Clone();
            Transformations.InverseFourier_Physical(outputData);

            return outputData;
        }

        /// <summary>
        /// Inverse Fourier transformation of the complex amplitudes
        /// </summary>
        /// <param name="inputField">The input field.</param>
        /// The field is calculated in the spatial dimension and can change a lot in the dimensions and the sampling points.
        public static HarmonicFieldsSet InverseFourierTransformation(HarmonicFieldsSet inputField)
        {
            // In case of no input data
            CheckData(inputField, "inverse Fourier transform");

            // A clone of each field of the input set is inverse-transformed in place and placed
            // into the new set, so the input set stays unchanged.
            ComplexAmplitude modifiedField;
            HarmonicFieldsSet harmonicFieldsSet = new HarmonicFieldsSet();
            for (int index = 0; index < inputField.Count; index++)
            {
                modifiedField = (ComplexAmplitude)inputField[index].Clone();
                Transformations.InverseFourier_Physical(modifiedField);
                harmonicFieldsSet.Add(modifiedField);
            }
            return harmonicFieldsSet;
        }

        /// <summary>
        /// Truncation of the computational domain for the input field.
        /// </summary>
        /// <param name="inputField">The input field.</param>
        /// <param name="powerPortion">The power portion that must remain within the new computation domain.</param>
        /// <param name="allowAnalyticDirectionVectorInNonparaxialCase">Allows to use the analytic direction vector (if present) of the complex amplitude in case of a nonparaxial field.</param>
        /// If the power portion is missing, the default one is 99.9%.
        public static ComplexAmplitude Truncate(ComplexAmplitude inputField, double powerPortion = double.NaN, bool allowAnalyticDirectionVectorInNonparaxialCase = false)
        {
            // In case of no input data
            CheckData(inputField, "truncate");

            // In case of no given value for powerPortion
            if (double.IsNaN(powerPortion))
            {
                // NaN serves as the "not given" marker, because a double default argument cannot
                // refer to a non-constant value.
                powerPortion = Defaults.PowerPortionFieldSizeEstimation;
            }

            // The returned field comes from the truncation method; inputField is passed as is,
            // without a clone.
            return inputField.OptimizeFieldSizeWithTruncation(
                useWeightedPower: true,                 // Use weighted power for the calculations
                powerPortion: powerPortion,             // The remaining power portion.
                rangeFactor: 1,                         // Multiplies the field size information from the computational domain.
                                                        // If factor is greater than 1, the size is exanded by that factor.If factor is smaller than 1, the size is shortened by that factor.
                analyticVectorForNonparaxialAllowed: allowAnalyticDirectionVectorInNonparaxialCase,
                cancellationToken: CancellationToken.None,
                checkPlanarPolarizationFirst: false);
        }

        /// <summary>
        /// Truncation of the computational domain for the input field.
        /// </summary>
        /// <param name="inputField">The input fields.</param>
        /// <param name="powerPortion">The power portion that must remain within the new computation domain.</param>
        /// <param name="allowAnalyticDirectionVectorInNonparaxialCase">Allows to use the analytic direction vector (if present) of the complex amplitude in case of a nonparaxial field.</param>
        /// If the power portion is missing, the default one is 99.9%.
        public static HarmonicFieldsSet Truncate(HarmonicFieldsSet inputField, double powerPortion = double.NaN, bool allowAnalyticDirectionVectorInNonparaxialCase = false)
        {
            // In case of no input data
            CheckData(inputField, "truncate");

            // In case of no given value for powerPortion
            if (double.IsNaN(powerPortion))
            {
                // NaN marks "not given", as in the single-field overload.
                powerPortion = Defaults.PowerPortionFieldSizeEstimation;
            }

            // Each stored field is the result of OptimizeFieldSizeWithTruncation, as in the
            // single-field overload; the input fields are left unchanged.
            ComplexAmplitude outputfield;
            HarmonicFieldsSet harmonicFieldsSet = new HarmonicFieldsSet();
            for (int index = 0; index < inputField.Count; index++)
            {
                outputfield = inputField[index].OptimizeFieldSizeWithTruncation(
                    useWeightedPower: true,                 // Use weighted power for the calculations
                    powerPortion: powerPortion,             // The remaining power portion.
                    rangeFactor: 1,                         // Multiplies the field size information from the computational domain.
                                                            // If factor is greater than 1, the size is exanded by that factor.If factor is smaller than 1, the size is shortened by that factor.
                    analyticVectorForNonparaxialAllowed: allowAnalyticDirectionVectorInNonparaxialCase,
                    cancellationToken: CancellationToken.None,
                    checkPlanarPolarizationFirst: false);
                harmonicFieldsSet.Add(outputfield);
            }
            return harmonicFieldsSet;
        }

        /// <summary>
        /// Calculatesthe best linear phase which matches at the best the linear phase changees within the computation
        /// domain and removes the linear phase by phase interpolation.
        /// <para />
        /// <para>
        /// TIP: From the matching linear phase, the propagation direction can be calculated with VectorD.GetPropagationDirection().
        /// If the field is described by the plane wave spectrum, then the PropagationDirection() can be calculated directly.
        /// </para>
        /// </summary>
        /// <param name="inputField">The input field.</param>
        /// <param name="interpolationMethodForLinearPhaseSampling">The interpolation method used to determine the best matching linear phase sampling.
        /// If no value, bicubic interpolation method is used.</param>
        /// <returns>Complex field without the linear phase and optimized sampling</returns>
        public static ComplexAmplitude OptimizeSamplingByRemovingLinearPhase(ComplexAmplitude inputField, InterpolationMethod interpolationMethodForLinearPhaseSampling)
        {
            // In case of no input data
            CheckData(inputField, "OptimizeSamplingByRemovingLinearPhase");

            // Thin wrapper; the fit and the resampling take place in the called operation.
            return ComplexAmplitudeOperations.OptimizeSamplingByRemovingLinearPhase(inputField, interpolationMethodForLinearPhaseSampling);
        }

        /// <summary>
        /// Calculatesthe best linear phase which matches at the best the linear phase changees within the computation
        /// domain and removes the linear phase by phase interpolation.
        /// <para />
        /// <para>
        /// TIP: From the matching linear phase, the propagation direction can be calculated with VectorD.GetPropagationDirection().
        /// If the field is described by the plane wave spectrum, then the PropagationDirection() can be calculated directly.
        /// </para>
        /// </summary>
        /// <param name="inputField">The input field.</param>
        /// <param name="interpolationMethodForLinearPhaseSampling">The interpolation method used to determine the best matching linear phase sampling.
        /// If no value, bicubic interpolation method is used.</param>
        /// <returns>Complex field without the linear phase and optimized sampling</returns>
        public static HarmonicFieldsSet OptimizeSamplingByRemovingLinearPhase(HarmonicFieldsSet inputField, InterpolationMethod interpolationMethodForLinearPhaseSampling)
        {
            // In case of no input data
            CheckData(inputField, "OptimizeSamplingByRemovingLinearPhase");
            // Unlike the Fourier overloads, each output field is the return value of the
            // operation, so the set is rebuilt from new results.
            ComplexAmplitude modifiedField;
            HarmonicFieldsSet harmonicFieldsSet = new HarmonicFieldsSet();

            for (int index = 0; index < inputField.Count; index++)
            {
                modifiedField = ComplexAmplitudeOperations.OptimizeSamplingByRemovingLinearPhase(inputField[index], interpolationMethodForLinearPhaseSampling);
                harmonicFieldsSet.Add(modifiedField);
            }
            return harmonicFieldsSet;
        }


        /// <summary>
        /// Removes the linear phase by analytical calculation with the given central propagation direction.
        /// <para />
        /// <para>
        /// TIP: From the matching linear phase, the propagation direction can be calculated with VectorD.GetPropagationDirection().
        /// If the field is described by the plane wave spectrum, then the PropagationDirection() can be calculated directly.
        /// </para>
        /// </summary>
        /// <param name="inputField">The input field.</param>
        /// <param name="centralDirectionVector">The central direction vector.</param>
        public static ComplexAmplitude RemoveSampledLinearPhase(ComplexAmplitude inputField, Vector3D centralDirectionVector)
        {
            // In case of no input data
            CheckData(inputField, "RemoveSampledLinearPhase");

            return ComplexAmplitudeOperations.RemoveSampledLinearPhase(inputField, centralDirectionVector);
        }

        /// <summary>
        /// Removes the linear phase by analytical calculation with the given central propagation direction.
        /// <para />
        /// <para>
        /// TIP: From the matching linear phase, the propagation direction can be calculated with VectorD.GetPropagationDirection().
        /// If the field is described by the plane wave spectrum, then the PropagationDirection() can be calculated directly.
        /// </para>
        /// </summary>
        /// <param name="inputField">The input field.</param>
        /// <param name="centralDirectionVector">The central direction vector.</param>
        public static HarmonicFieldsSet RemoveSampledLinearPhase(HarmonicFieldsSet inputField, Vector3D centralDirectionVector)
        {
            // In case of no input data
            CheckData(inputField, "RemoveSampledLinearPhase");
            // Each field gets the same central direction vector, whatever its wavelength.
            ComplexAmplitude modifiedField;
            HarmonicFieldsSet harmonicFieldsSet = new HarmonicFieldsSet();
            for (int index = 0; index < inputField.Count; index++)
            {
                modifiedField = ComplexAmplitudeOperations.RemoveSampledLinearPhase(inputField[index], centralDirectionVector);
                harmonicFieldsSet.Add(modifiedField);
            }
            return harmonicFieldsSet;
        }

        /// <summary>
        /// Calculates the direction vector from the matching linear phase fit.
        /// <para />
        /// <para>
        /// TIP: From the direction vector, the propagation vector can be calculated with the VectorD.GetPropagationDirection() method.
        /// If the field is described by the plane wave spectrum, then the PropagationDirection() can be calculated directly.
        /// </para>
        /// </summary>
        public static Vector3D GetDirectionVectorFromLinearPhaseFit(ComplexAmplitude inputField)
        {
            // In case of no input data
            CheckData(inputField, "GetDirectionVectorFromLinearPhaseFit");

            return ComplexAmplitudeOperations.GetDirectionVectorFromLinearPhaseFit(inputField);
        }

        /// <summary>
        /// Samples the linear phase from a function at the field and calculates the resulting complex amplitude.
        /// The linear phase can be determined by the GetDirectionVectorFromLinearPhaseFit method.
        /// </summary>
        public static ComplexAmplitude SampleLinearPhaseFromDirectionVector(ComplexAmplitude inputField, InterpolationMethod interpolationMethod)
        {
            // In case of no input data
            CheckData(inputField, "SampleLinearPhaseFromDirectionVector");

            // The copy is passed by ref, which lets the sampling replace the object. inputField is
            // not handed over.
            ComplexAmplitude fieldWithContinuousLinearPhase = new ComplexAmplitude(inputField);
            ComplexAmplitudeInterpolation.SampleLinearPhaseFromAnalyticFunctionAtField(ref fieldWithContinuousLinearPhase, interpolationMethod);

            return fieldWithContinuousLinearPhase;
        }

        /// <summary>
        /// Samples the linear phase from a function at the field and calculates the resulting complex amplitude.
        /// The linear phase can be determined by the GetDirectionVectorFromLinearPhaseFit method.
        /// </summary>
        public static HarmonicFieldsSet SampleLinearPhaseFromDirectionVector(HarmonicFieldsSet inputField, InterpolationMethod interpolationMethod)
        {
            // In case of no input data
            CheckData(inputField, "SampleLinearPhaseFromDirectionVector");

            ComplexAmplitude modifiedField;
            // The loop works on the copied set and writes each field back at its index, because
            // the call may replace the field through ref. The result keeps the input's order.
            HarmonicFieldsSet harmonicFieldsSet = new HarmonicFieldsSet(inputField);

            for (int index = 0; index < harmonicFieldsSet.Count; index++)
            {
                modifiedField = harmonicFieldsSet[index];
                ComplexAmplitudeInterpolation.SampleLinearPhaseFromAnalyticFunctionAtField(ref modifiedField, interpolationMethod);
                // The write-back is needed; without it, a field replaced through ref would be
                // lost.
                harmonicFieldsSet[index] = modifiedField;
            }
            return harmonicFieldsSet;
        }

        /// <summary>
        /// Extracts the ComplexField from the input field.
        /// </summary>
        /// <param name="inputField">The input field.</param>
        /// <param name="vectorialComponent">Defines which vectorial component is extracted.</param>
        /// If Ez is extracted, then it is calculated according to Eq. X.X from the manual.
        public static ComplexField ExtractComplexField(ComplexAmplitude inputField, VirtualLabAPI.Core.FieldRepresentations.VectorialComponent vectorialComponent)
        {
            // In case of no inputField
            CheckData(inputField, "ExtractComplexField");

            switch (vectorialComponent)
            {
                case VirtualLabAPI.Core.FieldRepresentations.VectorialComponent.Ex:
                    // A locally polarized field stores Ex separately. Otherwise it is the scalar
                    // field times the constant Jones vector component.
                    if (inputField.IsLocallyPolarized)
                    {
                        return new ComplexField(inputField.FieldX);
                    }
                    // Non-locally-polarized case: one scalar field scaled by Jones X, the same at
                    // every sample.
                    return inputField.Field * inputField.JonesVector.X;
                case VirtualLabAPI.Core.FieldRepresentations.VectorialComponent.Ey:
                    // Same rule as Ex, using FieldY and Jones Y.
                    if (inputField.IsLocallyPolarized)
                    {
                        return new ComplexField(inputField.FieldY);
                    }
                    return inputField.Field * inputField.JonesVector.Y;
                case VirtualLabAPI.Core.FieldRepresentations.VectorialComponent.Ez:
                    // Exact calculation based on Manual eq. 17 (header Field Propagation)
                    return HarmonicFieldComponentCalculation.CalculateEzComponentFromExEy(inputField).Field;
                // Any other enum value, for example a combination, is rejected.
                default:
                    throw new ArgumentException("The given vectorial component is not supported.");
            }
        }

        /// <summary>
        /// Extracts the ComplexField from the input field.
        /// </summary>
        /// <param name="inputField">The input field.</param>
        /// <param name="index">Defines the index of the input field set which is used.</param>
        /// <param name="vectorialComponent">Defines which vectorial component is extracted.</param>
        /// If Ez is extracted, then it is calculated according to Eq. X.X from the manual.
        public static ComplexField ExtractComplexField(HarmonicFieldsSet inputField, int index, VirtualLabAPI.Core.FieldRepresentations.VectorialComponent vectorialComponent)
        {
            // In case of no inputField
            CheckData(inputField, "ExtractComplexField");

            // index is not range-checked here; an out-of-range index fails in the set's indexer.
            return ExtractComplexField(inputField[index], vectorialComponent);
        }

        /// <summary>
        /// Extracts the ComplexField from the input data by extracting subsetIndex.
        /// The data result will be determined and returned.
        /// </summary>
        /// <param name="inputData">The input field.</param>
        /// <param name="subsetIndex">Defines the subset index which is used.</param>
        public static ComplexField ExtractComplexField(DataArrayBase inputData, long subsetIndex)
        {
            // In case of no inputField
            CheckData(inputData, "ExtractComplexField", "input data");

            // Only these three array kinds are handled; any other DataArrayBase throws below. The
            // 1D and gridless data are cast to ComplexField, and each result is wrapped in a new
            // ComplexField.
            if (inputData is DataArray1D oneDInput)
            {
                return new ComplexField((ComplexField)oneDInput.Data[subsetIndex]);
            }
            else if (inputData is DataArray2D twoDInput)
            {
                return new ComplexField(twoDInput.Data[subsetIndex]);
            }
            else if (inputData is DataArrayGridLess gridLess)
            {
                return new ComplexField((ComplexField)gridLess.Data[subsetIndex]);
            }
            throw new ArgumentException("A ComplexField cannot be extracted for the given type of data array.");
        }

        /// <summary>
        /// Extracts the ComplexField from the input data by extracting subsetIndex.
        /// The data result will be determined and returned.
        /// </summary>
        /// <param name="inputField">The input field array.</param>
        /// <param name="subsetIndex">Defines the subset index which is used.</param>
        public static ComplexField ExtractComplexField(FieldComponent inputField, int subsetIndex)
        {
            // In case of no inputField
            CheckData(inputField, "ExtractComplexField");

            // subsetIndex is not range-checked here.
            return new ComplexField(inputField.FieldData.Data[subsetIndex]);

        }

        /// <summary>
        /// Extracts the ComplexField from the input data by extracting subsetIndex.
        /// The data result will be determined and returned.
        /// </summary>
        /// <param name="inputField">The input field array.</param>
        public static ComplexField ExtractComplexField(FieldComponentAtLine inputField)
        {
            // In case of no inputField
            CheckData(inputField, "ExtractComplexField");

            // A line component is read from subset 0 only.
            return new ComplexField(inputField.FieldDataAtLine.Data[(long)0]);

        }

        /// <summary>
        /// Extracts the ComplexField from the input data by extracting subsetIndex.
        /// The data result will be determined and returned.
        /// </summary>
        /// <param name="inputField">The input field array.</param>
        public static ComplexField ExtractComplexField(FieldComponentAtPoint inputField)
        {
            // In case of no inputField
            CheckData(inputField, "ExtractComplexField");

            // A point component is read from subset 0 only.
            return new ComplexField((ComplexField)inputField.FieldDataAtPoint.Data[(long)0]);

        }

        /// <summary>
        /// Extracts the ComplexField from the input data by extracting subsetIndex.
        /// The data result will be determined and returned.
        /// </summary>
        /// <param name="inputData">The input field array.</param>
        public static ComplexField ExtractComplexField(ChromaticFieldsSetBase inputData)
        {
            // In case of no inputData
            CheckData(inputData, "ExtractComplexField", "input data");

            // All subsets are summed first, so the result is read at subset 0 of the sum.
            return ExtractComplexField(inputData.GetSumOfAllSubsets(), 0L);
        }

        /// <summary>
        /// Extracts the ComplexField from the input data by extracting subsetIndex.
        /// The data result will be determined and returned.
        /// </summary>
        /// <param name="inputData">The input field array.</param>
        /// <param name="wavelengthIndex">Defines the subset index which is used.</param>
        public static ComplexField ExtractComplexField(ChromaticFieldsSetBase inputData, long wavelengthIndex)
        {
            // In case of no inputData
            CheckData(inputData, "ExtractComplexField", "input data");

            // wavelengthIndex selects a subset of the stored data sets, the per-wavelength
            // entries.
            return ExtractComplexField(inputData.StoredDataSets, wavelengthIndex);
        }

        /// <summary>
        /// Extracts the spectrum at a certain point.
        /// </summary>
        public static PulseComponentAtPoint ExtractSpectrumAtPoint(HarmonicFieldsSet harmonicFieldsSet, VectorD position, VirtualLabAPI.Core.FieldRepresentations.VectorialComponent vectorialComponent)
        {
            // No null check is made here, unlike the other public methods, so a null set or
            // position fails inside the called methods rather than with the CheckData message.
            ComplexField field = HarmonicFieldsSetEvaluation.ExtractProfileAtAPoint(harmonicFieldsSet, vectorialComponent, position.X, position.Y);
            // Sorted ascending so the axis and the middle index used for the reference frequency
            // are well ordered.
            List<double> waveLengths = harmonicFieldsSet.GetSortedListOfWavelength();

            CFieldDerivative1DReal wavelengthData = new CFieldDerivative1DReal(waveLengths.Count);
            for (int index = 0; index < waveLengths.Count; index++)
            {
                wavelengthData[index] = waveLengths[index];
            }

            PhysicalProperty wavelengthQuantity = PhysicalProperty.Length;
            string wavelengthComment = "Wavelength";
            // Speed of light in m/s, which fits wavelengths given in metres.
            const double twoPiTimesSpeedOfLight = 2 * Math.PI * 299792458.0;

            // Reference angular frequency is 2πc over the middle entry of the sorted wavelength
            // list, index Count / 2. For example, five wavelengths [500, 550, 600, 650, 700] nm
            // give 2π·c / 600 nm ≈ 3.14e15 rad/s. An empty set makes this index throw.
            double referenceAngularFrequency = twoPiTimesSpeedOfLight / waveLengths[waveLengths.Count / 2];

            // Taken from the filled wavelength data, so it equals waveLengths.Count.
            int samplingPoints = ((ComplexField)wavelengthData).SamplingPointsOneD;

            PulseComponentAtPoint pulseComponentAtPoint = new PulseComponentAtPoint(
                new DataArray1D(
                    new ComplexField1DArray(
                        new ComplexFieldDerivative1D[]
                        {
                            new ComplexFieldDerivative1D(field)
                        }
                        ),
                    new PhysicalProperty[] { PhysicalProperty.SpectrumDensity },
                    new string[] { "Spectrum" }, wavelengthData, wavelengthQuantity, wavelengthComment,
                    wavelengthData[samplingPoints - 1] + (samplingPoints > 1 ? wavelengthData[samplingPoints - 1] - wavelengthData[samplingPoints - 2] : 0)),
                referenceAngularFrequency, 0.0, vectorialComponent);
            // The wavelength axis holds the sorted wavelengths as they are and need not be
            // equidistant, so a method for nonequidistant data is set on the result.
            pulseComponentAtPoint.FieldDataAtPoint.InterpolationMethodForNonequidistantSampling = InterpolationMethodForNonequidistantData.Newton;
            return pulseComponentAtPoint;
        }

        /// <summary>
        /// Extracts the squared amplitude of the input field.
        /// </summary>
        /// <param name="inputField">The input field.</param>
        /// <param name="vectorialComponents">Defines which vectorial polarization components are summed.</param>
        public static DataArrayBase ExtractSquaredAmplitude(ComplexAmplitude inputField, VectorialComponents vectorialComponents)
        {
            // A single field is wrapped in a one-element set so the summation path is shared. With
            // one field the sum is just its own squared amplitude.
            HarmonicFieldsSet harmonicFieldsSet = new HarmonicFieldsSet(new ComplexAmplitude[] { inputField });
            return ExtractSummedSquaredAmplitude(harmonicFieldsSet, vectorialComponents);
        }

        /// <summary>
        /// Extracts the summed squared amplitudes of the input fields.
        /// </summary>
        /// <param name="inputField">The harmonic fileds sets.</param>
        /// <param name="vectorialComponents">Defines which vectorial polarization components are summed.</param>
        public static DataArrayBase ExtractSummedSquaredAmplitude(HarmonicFieldsSet inputField, VectorialComponents vectorialComponents)
        {
            HarmonicFieldsSetEvaluation harmonicFieldsSetEvaluation = new HarmonicFieldsSetEvaluation();

            // The fields are summed for the chosen components before conversion. The false
            // argument is passed unchanged to the evaluation.
            ComplexAmplitude sumOutputComplexAmplitude = harmonicFieldsSetEvaluation.ExtractFieldSummation(inputField, vectorialComponents, false);
            // The data array stores the squared absolute electric field, with bicubic
            // interpolation in both directions and vector components kept separate.
            DataArrayBase summedSquaredAmplitude = DataArrayConversions.ConvertHarmonicFieldToDataArray(sumOutputComplexAmplitude, false,
                FieldQuantity.SquaredAbsoluteElectricField, InterpolationMethod.Bicubic, InterpolationMethod.Bicubic, VectorComponentModesForConversionToDataArray.Separately, true);

            // Only entry 0 is relabelled, which assumes the converted array has at least one
            // entry. Its quantity and comment are overwritten so the result reads as the summed
            // squared amplitude of the chosen components.
            summedSquaredAmplitude.MeasuredQuantitiesOfDataEntries[(long)0] = new MeasuredQuantity(PhysicalProperty.PowerDensitySquaredHalf);
            summedSquaredAmplitude.CommentsOfDataEntries[(long)0] = "Summed Squared Amplitudes " + EnumDescription.GetDescription(vectorialComponents);

            return summedSquaredAmplitude;
        }

    }
}
