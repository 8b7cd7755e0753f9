using System;
using System.Collections.Generic;
using System.Linq;
using VirtualLab.Programming;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.FieldRepresentations.FieldSubsets;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.Core.Numerics;
using Xunit;

namespace VirtualLab.Tests
{
    /// <summary>Jobs P8, P9, P10, P16, P17: the field and detector calls of 004 on fields built as a user would.</summary>
    public class FieldTests
    {
        /// <summary>
        /// All quantities are in SI units: a 532 nm wavelength, 1 µm sampling, an 8 µm waist and a
        /// tilt given as sin θx = 0.05.
        /// </summary>
        const double Lambda = 532e-9, Dx = 1e-6, Waist = 8e-6, Tilt = 0.05;

        /// <summary>A Gaussian exp(-r²/w0²) on N×N samples, centred at (x0, y0), tilted by sin θx = <paramref name="tilt"/>.</summary>
        static ComplexAmplitude Gaussian(int n = 64, double tilt = 0, double x0 = 0, double y0 = 0, double waist = Waist)
        {
            double k = 2 * Math.PI / Lambda;
            var samples = new ComplexField(new Vector(n, n));
            for (int y = 0; y < n; y++)
                for (int x = 0; x < n; x++)
                {
                    // Integer division puts sample n/2 at the origin, so for n = 64 index 32 is px
                    // = 0, and x0 = 4 µm peaks at index 36.
                    double px = (x - n / 2) * Dx, py = (y - n / 2) * Dx;
                    double r2 = (px - x0) * (px - x0) + (py - y0) * (py - y0);
                    // A phase of k·sin θ·px is the linear phase of a plane wave tilted in x. The
                    // amplitude exp(-r²/w0²) gives the intensity exp(-2r²/w0²).
                    samples[x, y] = Complex.Polar(Math.Exp(-r2 / (waist * waist)), k * tilt * px);
                }
            return new ComplexAmplitude(samples, false) { Wavelength = Lambda, SamplingDistance = new VectorD(Dx, Dx) };
        }

        static double Power(ComplexAmplitude f)
        {
            double s = 0;
            ComplexField ex = f.FieldX, ey = f.FieldY;
            for (int y = 0; y < f.SamplingPoints.Y; y++)
                for (int x = 0; x < f.SamplingPoints.X; x++)
                    s += ex[x, y].Norm() + ey[x, y].Norm();
            // This is the sum of |Ex|² + |Ey|² times the sample area, with no impedance factor,
            // unlike ParaxialPower.
            return s * f.SamplingDistance.X * f.SamplingDistance.Y;
        }

        /// <summary>
        /// Single throws if no entry or more than one entry carries the comment, so each label must
        /// be unique in the result.
        /// </summary>
        static double Value(List<PhysicalValue> values, string comment) => values.Single(v => v.Comment == comment).Value;

        #region P8 Fourier transforms and the domain rule

        [Fact]
        public void P8_FourierTransformKeepsPowerSetsSpectralSamplingAndInvertsBack()
        {
            ComplexAmplitude field = Gaussian(tilt: Tilt);
            ComplexAmplitude spectrum = VL_Fields.FourierTransformation(field);

            Assert.True(field.IsSpatial);            // the caller's field is untouched
            Assert.True(spectrum.IsSpectral && !spectrum.IsSpatial);
            // The spectral sampling is 1/(N·Δx) = 1/(64 µm) = 15625 1/m.
            Assert.Equal(1 / (64 * Dx), spectrum.SamplingDistance.X, 6);
            Assert.Equal(Power(field), Power(spectrum), 9);
            // the tilt moves the spectrum to ν = sin θ / λ
            VL_Detectors.Maximum(spectrum.Field, FieldQuantity.Intensity, out Vector peak);
            // Tilt/λ ≈ 93985 1/m, which is about 6.015 bins, so the peak lands at bin 38. The
            // 0.6-bin tolerance allows for the whole-sample position.
            Assert.Equal(Tilt / Lambda, (peak.X - 32) * spectrum.SamplingDistance.X, 0.6 * spectrum.SamplingDistance.X);

            ComplexAmplitude back = VL_Fields.InverseFourierTransformation(spectrum);
            Assert.True(back.IsSpatial);
            Assert.Equal(Dx, back.SamplingDistance.X, 12);
            for (int i = 0; i < 64; i += 7)
                Assert.True((back[i, 31] - field[i, 31]).Abs() < 1e-12);
        }

        [Fact]
        public void P8_FieldsSetOverloadsTransformEveryField()
        {
            var set = new HarmonicFieldsSet(new[] { Gaussian(), Gaussian(tilt: Tilt) });
            HarmonicFieldsSet spectra = VL_Fields.FourierTransformation(set);
            Assert.Equal(2, spectra.Count);
            Assert.True(spectra[0].IsSpectral && spectra[1].IsSpectral);
            Assert.True(set[0].IsSpatial);                    // the caller's set is untouched
            HarmonicFieldsSet back = VL_Fields.InverseFourierTransformation(spectra);
            Assert.True(back[1].IsSpatial);
            Assert.True(spectra[1].IsSpectral);
            Assert.True((back[1][40, 32] - Gaussian(tilt: Tilt)[40, 32]).Abs() < 1e-12);
        }

        [Fact]
        public void MissingFieldGivesTheCodesOwnMessage()
        {
            // The cast selects the single-field overload; a bare null would be ambiguous with the
            // fields-set overload.
            var e = Assert.Throws<ArgumentException>(() => VL_Fields.FourierTransformation((ComplexAmplitude)null));
            Assert.Equal("No input field given to the Fourier transform method.", e.Message);
            e = Assert.Throws<ArgumentException>(() => VL_Detectors.ParaxialPower(null));
            Assert.Equal("No input field given to the Paraxial Power method.", e.Message);
        }

        #endregion

        #region P9 field size and linear phase

        [Fact]
        public void P9_TruncateKeepsThePowerPortionAndNaNMeansTheDefault()
        {
            ComplexAmplitude field = Gaussian(128, x0: 10e-6);
            ComplexAmplitude cut = VL_Fields.Truncate(field, 0.99);
            // With w0 = 8 µm, a 99 % power window needs fewer than 60 of the 128 samples.
            Assert.True(cut.SamplingPoints.X < 60 && cut.SamplingPoints.Y < 60);
            Assert.InRange(Power(cut) / Power(field), 0.99, 1);
            // the kept samples stay where they were: the centroid is still at x = 10 µm
            List<PhysicalValue> beam = VL_Detectors.BeamParameters(cut, beamParametersToEvaluate: BeamParametersSelection.CentroidX);
            Assert.Equal(10e-6, beam[0].Value, 8);

            // Truncate without a portion uses NaN, which falls back to the global default asserted
            // next.
            ComplexAmplitude byDefault = VL_Fields.Truncate(field);          // NaN: Defaults.PowerPortionFieldSizeEstimation
            Assert.Equal(0.999, Globals.Defaults.PowerPortionFieldSizeEstimation);
            Assert.Equal(VL_Fields.Truncate(field, 0.999).SamplingPoints, byDefault.SamplingPoints);
            Assert.True(byDefault.SamplingPoints.X > cut.SamplingPoints.X);
        }

        [Fact]
        public void P9_TruncateOfAFieldsSetReturnsTheTruncatedFields()
        {
            var set = new HarmonicFieldsSet(new[] { Gaussian(128), Gaussian(128, waist: 4e-6) });
            HarmonicFieldsSet cut = VL_Fields.Truncate(set, 0.99);
            Assert.Equal(VL_Fields.Truncate(set[0], 0.99).SamplingPoints, cut[0].SamplingPoints);
            // The 4 µm waist holds its power in a smaller area, so its window has fewer samples.
            Assert.True(cut[1].SamplingPoints.X < cut[0].SamplingPoints.X);
            Assert.Equal(128, set[0].SamplingPoints.X);
        }

        [Fact]
        public void P9_LinearPhaseIsFoundRemovedAndSampledAgain()
        {
            ComplexAmplitude field = Gaussian(tilt: Tilt);
            Vector3D direction = VL_Fields.GetDirectionVectorFromLinearPhaseFit(field);
            // The fitted direction's x component equals sin θx.
            Assert.Equal(Tilt, direction.X, 6);
            Assert.Equal(0, direction.Y, 9);

            double k = 2 * Math.PI / Lambda;
            ComplexAmplitude removed = VL_Fields.RemoveSampledLinearPhase(field, direction);
            // A = k·sin θ ≈ 5.905e5 rad/m. With zero decimals, the check only holds the integer
            // part.
            Assert.Equal(k * Tilt, removed.LinearPhaseFunction.A, 0);
            Assert.True(Math.Abs(removed[40, 32].Arg()) < 1e-6);                    // samples are flat now
            Assert.Equal(Tilt, VL_Fields.GetDirectionVectorFromLinearPhaseFit(removed).X, 6);   // the field is the same

            ComplexAmplitude sampled = VL_Fields.SampleLinearPhaseFromDirectionVector(removed, InterpolationMethod.Linear);
            Assert.Equal(new VirtualLabAPI.Core.Functions.LinearFunction(0, 0, 0), sampled.LinearPhaseFunction);
            Assert.True((sampled[40, 32] - field[40, 32]).Abs() < 1e-9);
            // SampleLinearPhaseFromDirectionVector returns a new field and leaves its input's
            // linear phase in place.
            Assert.NotEqual(0, removed.LinearPhaseFunction.A);                   // the input of the sampling is kept

            ComplexAmplitude optimized = VL_Fields.OptimizeSamplingByRemovingLinearPhase(field, InterpolationMethod.Bicubic);
            Assert.Equal(k * Tilt, optimized.LinearPhaseFunction.A, 0);
            Assert.True(Math.Abs(optimized[45, 32].Arg()) < 1e-6);

            // fields-set overloads: every field gets the same treatment, the input set is kept
            var set = new HarmonicFieldsSet(new[] { field, Gaussian(tilt: -Tilt) });
            HarmonicFieldsSet flat = VL_Fields.OptimizeSamplingByRemovingLinearPhase(set, InterpolationMethod.Linear);
            Assert.Equal(-k * Tilt, flat[1].LinearPhaseFunction.A, 0);
            // One direction vector, taken from the first field, is applied to every field. That is
            // why the second field, tilted by -Tilt, gets +k·Tilt.
            HarmonicFieldsSet removedSet = VL_Fields.RemoveSampledLinearPhase(set, direction);
            Assert.Equal(k * Tilt, removedSet[1].LinearPhaseFunction.A, 0);
            HarmonicFieldsSet sampledSet = VL_Fields.SampleLinearPhaseFromDirectionVector(flat, InterpolationMethod.Linear);
            Assert.True((sampledSet[1][40, 30] - set[1][40, 30]).Abs() < 1e-9);
            // Sampling the phase back does not change the set it was given.
            Assert.Equal(-k * Tilt, flat[1].LinearPhaseFunction.A, 0);
        }

        #endregion

        #region P10 extraction and the polarization rule

        [Fact]
        public void P10_ExAndEyFollowTheJonesVectorOrTheStoredComponents()
        {
            ComplexAmplitude global = Gaussian();
            global.JonesVector = new VectorC(new Complex(0.6, 0), new Complex(0, 0.8));
            ComplexField ex = VL_Fields.ExtractComplexField(global, VectorialComponent.Ex);
            ComplexField ey = VL_Fields.ExtractComplexField(global, VectorialComponent.Ey);
            // For a globally polarized field, each component is the Jones vector entry times the
            // scalar samples.
            Assert.Equal(0.6 * global[30, 33], ex[30, 33]);
            Assert.Equal(new Complex(0, 0.8) * global[30, 33], ey[30, 33]);

            // Two different x and y fields make the amplitude locally polarized, so the stored
            // FieldY is returned instead of a Jones product.
            var local = new ComplexAmplitude(Gaussian().Field, Gaussian(tilt: Tilt).Field);
            Assert.True(local.IsLocallyPolarized && !global.IsLocallyPolarized);
            Assert.Equal(local.FieldY[40, 20], VL_Fields.ExtractComplexField(local, VectorialComponent.Ey)[40, 20]);
            ComplexField copy = VL_Fields.ExtractComplexField(new HarmonicFieldsSet(new[] { global, local }), 1, VectorialComponent.Ex);
            copy[0, 0] = 5;
            Assert.NotEqual(new Complex(5, 0), local.FieldX[0, 0]);            // a copy, not the stored field
        }

        [Fact]
        public void P10_EzFollowsFromExThroughTheAngularSpectrum()
        {
            // x-polarized, tilted by sin θ = 0.05 in x: Ez ≈ -(kx/kz)·Ex
            ComplexAmplitude field = Gaussian(tilt: Tilt, waist: 12e-6);
            ComplexField ez = VL_Fields.ExtractComplexField(field, VectorialComponent.Ez);
            Complex ratio = ez[32, 32] / field[32, 32];
            Assert.Equal(-Tilt / Math.Sqrt(1 - Tilt * Tilt), ratio.Re, 3);
            Assert.Equal(0, ratio.Im, 3);
        }

        [Fact]
        public void P10_SubsetsOfDataArraysComponentsAndChromaticSetsAreExtracted()
        {
            // Both arrays are constant: a holds 1 and b holds 2, on 3×2 samples.
            var a = new ComplexField(new Vector(3, 2), false, PrecisionMode.Double, new Complex(1, 0));
            var b = new ComplexField(new Vector(3, 2), false, PrecisionMode.Double, new Complex(2, 0));
            var data = new DataArray2D(new ComplexFieldArray(a, b), new[] { PhysicalProperty.Undefined, PhysicalProperty.Undefined },
                new[] { "a", "b" }, 1, 0, PhysicalProperty.Length, "X", 1, 0, PhysicalProperty.Length, "Y");
            Assert.Equal(new Complex(2, 0), VL_Fields.ExtractComplexField(data, 1)[2, 1]);
            Assert.Equal(new Complex(2, 0), VL_Fields.ExtractComplexField(new FieldComponent(data, VectorialComponent.Ey), 1)[0, 0]);

            var chromatic = new ChromaticFieldsSet(data, new List<double> { 500e-9, 600e-9 }, ChromaticFieldsSetType.Electric);
            Assert.Equal(new Complex(3, 0), VL_Fields.ExtractComplexField(chromatic)[1, 1]);           // sum of all wavelengths
            // The long literal picks the overload taking a wavelength index; index 0 is array a.
            Assert.Equal(new Complex(1, 0), VL_Fields.ExtractComplexField(chromatic, 0L)[1, 1]);

            var line = new DataArray1D(new[] { 1.0, 4, 9 }, PhysicalProperty.Undefined, "line", 1e-6, 0, PhysicalProperty.Length, "X", null, InterpolationMethod.Linear);
            Assert.Equal(new Complex(4, 0), VL_Fields.ExtractComplexField(new FieldComponentAtLine(line, VectorialComponent.Ex))[1]);
            Assert.Equal(new Complex(9, 0), VL_Fields.ExtractComplexField(line, 0)[2]);

            // Two columns hold x and y, and three rows hold the points, matching the three values
            // of line.
            var points = new ComplexField(new Vector(2, 3));                     // three scattered points (x, y)
            var gridless = new DataArrayGridLess(points, new[] { PhysicalProperty.Length, PhysicalProperty.Length }, new[] { "X", "Y" },
                new ComplexField1DArray(line.Data[0]), new[] { PhysicalProperty.Undefined }, new[] { "values" });
            Assert.Equal(new Complex(4, 0), VL_Fields.ExtractComplexField(gridless, 0)[1]);
        }

        [Fact]
        public void P10_SpectrumAtPointAndSquaredAmplitudes()
        {
            var set = new HarmonicFieldsSet();
            double[] wavelengths = { 600e-9, 500e-9, 550e-9 };
            for (int i = 0; i < 3; i++)
            {
                ComplexAmplitude f = Gaussian(32);
                f.Wavelength = wavelengths[i];
                // The 600, 500 and 550 nm fields are scaled by 1, 2 and 3. Ascending wavelength
                // order gives the values 2, 3, 1.
                f.Field = f.Field * (i + 1.0);
                set.Add(f);
            }
            PulseComponentAtPoint spectrum = VL_Fields.ExtractSpectrumAtPoint(set, new VectorD(0, 0), VectorialComponent.Ex);
            ComplexField values = VL_Fields.ExtractComplexField(spectrum);
            // Rounding to nine digits lets an exact sequence comparison work despite
            // floating-point noise.
            Assert.Equal(new[] { 2.0, 3.0, 1.0 }, Enumerable.Range(0, 3).Select(i => Math.Round(values[i].Re, 9)));   // sorted by wavelength
            Assert.Equal(2 * Math.PI * 299792458.0 / 550e-9, spectrum.ReferenceAngularFrequency, 0);
            PulseComponentAtPoint single = VL_Fields.ExtractSpectrumAtPoint(new HarmonicFieldsSet(new[] { Gaussian(32) }), new VectorD(0, 0), VectorialComponent.Ex);
            Assert.Equal(1.0, VL_Fields.ExtractComplexField(single)[0].Re, 9);

            var squared = (DataArray2D)VL_Fields.ExtractSquaredAmplitude(set[0], VectorialComponents.ExEy);
            Assert.Equal(set[0][20, 30].Norm(), squared.Data[0][20, 30].Re, 12);
            Assert.Equal("Summed Squared Amplitudes Ex and Ey", squared.CommentsOfDataEntries[0]);
            var summed = (DataArray2D)VL_Fields.ExtractSummedSquaredAmplitude(set, VectorialComponents.Ex);
            Assert.Equal(14 * Gaussian(32)[20, 30].Norm(), summed.Data[0][20, 30].Re, 12);      // 1² + 2² + 3²
        }

        #endregion

        #region P16 detectors

        [Fact]
        public void P16_BeamParametersAndCentroidOfAGaussian()
        {
            ComplexAmplitude field = Gaussian(128, tilt: Tilt, x0: 5e-6, y0: -3e-6);
            List<PhysicalValue> p = VL_Detectors.BeamParameters(field);
            Assert.Equal(6, p.Count);
            Assert.Equal(5e-6, Value(p, "Centroid X"), 9);
            Assert.Equal(-3e-6, Value(p, "Centroid Y"), 9);
            // Intensity exp(-2r²/w0²) has σ = w0/2, so the second-moment diameter is 16 µm.
            Assert.Equal(2 * Waist, Value(p, "Beam Diameter X (Second Moment)"), 8);     // 4σ = 2·w0
            // λ/(π·w0) ≈ 0.0212 rad. Y is checked because the tilt only acts in x.
            Assert.Equal(Lambda / (Math.PI * Waist), Value(p, "Half-Angle Divergence Y"), 3);
            Assert.Single(VL_Detectors.BeamParameters(field, beamParametersToEvaluate: BeamParametersSelection.DivergenceX));

            var intensity = (DataArray2D)VL_Fields.ExtractSquaredAmplitude(field, VectorialComponents.Ex);
            List<PhysicalValue> centroid = VL_Detectors.Centroid(intensity);
            Assert.Equal(5e-6, centroid[0].Value, 9);
            Assert.Equal(-3e-6, centroid[1].Value, 9);
        }

        [Fact]
        public void P16_MeritFunctionsOfASpotField()
        {
            // reference: two equal spots; field: the spots with 4 and 1 (uniformity error 0.6) plus stray light
            ComplexAmplitude reference = Gaussian(32), field = Gaussian(32);
            // Every sample not set below must be zero, or the sums in the expected values change.
            reference.Field = new ComplexField(new Vector(32, 32));
            field.Field = new ComplexField(new Vector(32, 32));
            reference[10, 16] = 1; reference[20, 16] = 1;
            // The intensities are 4 and 1 in the spots and 0.25 for the stray sample, 5.25 in all.
            // The uniformity error is (4-1)/(4+1) = 0.6.
            field[10, 16] = 2; field[20, 16] = 1; field[2, 2] = 0.5;
            double total = 4 + 1 + 0.25;
            IRegion1D2D fromField = null;                         // region: the rectangle around the field's nonzero samples
            Assert.Equal(1, VL_Detectors.WindowEfficiency(field, reference, evaluationRegion: fromField).Value, 12);
            Assert.Equal(4.5 / total, VL_Detectors.ConversionEfficiency(field, reference, evaluationRegion: fromField).Value, 12);   // (2+1)²/2
            Assert.Equal(0.6, VL_Detectors.UniformityError(field, reference, evaluationRegion: fromField).Value, 12);
            // Noise is the 5 - 4.5 lost from the spots plus the stray 0.25, giving 0.75.
            Assert.Equal(4.5 / 0.75, VL_Detectors.SignalToNoiseRatio(field, reference, evaluationRegion: fromField).Value, 9);
            // an explicit region field (its nonzero samples) around the spots only
            ComplexAmplitude box = Gaussian(32);
            box.Field = new ComplexField(new Vector(32, 32));
            for (int x = 8; x < 24; x++) for (int y = 10; y < 20; y++) box[x, y] = 1;
            // The box covers columns 8 to 23 and rows 10 to 19. This excludes the stray sample at
            // (2, 2), so only 5 of 5.25 is inside.
            Assert.Equal(5 / total, VL_Detectors.WindowEfficiency(field, reference, evaluationRegion: box).Value, 12);
            Assert.Equal(ComplexAmplitudeType.Signal, box.ComplexAmplitudeType);
            Assert.Equal(4.5 / 0.5, VL_Detectors.SignalToNoiseRatio(field, reference, evaluationRegion: box).Value, 9);
            // The brightest stray intensity, 0.25, is relative to the brightest signal intensity,
            // 4.
            Assert.Equal(0.25 / 4, VL_Detectors.MaximumRelativeIntensityOfStrayLight(field, box).Value, 12);
            // relative to an incident field of power 10
            ComplexAmplitude incident = Gaussian(32);
            // A constant amplitude √(10/1024) on 32×32 unit-area samples has a total of 10. The
            // field's 5.25 at 1 µm sampling is 5.25e-12, and 5.25e-12/10 scaled by 1e12 gives
            // 0.525.
            incident.Field = new ComplexField(new Vector(32, 32), false, PrecisionMode.Double, Math.Sqrt(10.0 / 1024));
            incident.SamplingDistance = new VectorD(1, 1);
            Assert.Equal(0.525, 1e12 * VL_Detectors.WindowEfficiency(field, reference, evaluationRegion: fromField, incidentField: incident).Value, 12);

            var data = (DataArray2D)VL_Fields.ExtractSquaredAmplitude(field, VectorialComponents.Ex);
            var refData = (DataArray2D)VL_Fields.ExtractSquaredAmplitude(reference, VectorialComponents.Ex);
            Assert.Equal(0.6, VL_Detectors.UniformityError(data, 0, refData).Value, 12);
            field.JonesVector = reference.JonesVector = new VectorC(Complex.Zero, Complex.One);    // both polarized along y
            Assert.Equal(0.6, VL_Detectors.UniformityError(field, reference, evaluateEy: true, evaluationRegion: fromField).Value, 12);
        }

        [Fact]
        public void P16_MinimumMaximumSumAndPower()
        {
            ComplexAmplitude field = Gaussian(64, x0: 4e-6);
            // The amplitude peak is 1, four samples right of centre because x0 = 4 µm.
            Assert.Equal(1, VL_Detectors.Maximum(field.Field, FieldQuantity.Amplitude, out Vector at), 12);
            Assert.Equal(new Vector(36, 32), at);
            Assert.True(VL_Detectors.Minimum(field.Field, FieldQuantity.Intensity) < 1e-20);
            VL_Detectors.Minimum(field.Field, FieldQuantity.Amplitude, out Vector low);
            // Column 0 lies farthest from x0, so the minimum falls there.
            Assert.Equal(0, low.X);

            double sum = VL_Detectors.SumOfFieldValues(field.Field, FieldQuantity.Intensity);
            // Here π·w0²/(2·Δx²) ≈ 100.53.
            Assert.Equal(Math.PI * Waist * Waist / 2 / (Dx * Dx), sum, 6);                     // ∫|E|² = π·w0²/2
            // 376.73 Ω is the free-space impedance Z0, so the paraxial power is Σ|E|²·ΔA/(2·Z0).
            double expected = 1 / (2 * 376.730313668) * sum * Dx * Dx;
            Assert.Equal(1, VL_Detectors.ParaxialPower(field).Value / expected, 12);
            // A centre of (14 µm, 0) with a size of (20 µm, 100 µm) spans x from 4 to 24 µm. The
            // whole beam height fits, so the share is just over one half.
            double half = VL_Detectors.ParaxialPower(field, new VectorD(14e-6, 0), new VectorD(20e-6, 100e-6)).Value;
            Assert.InRange(half / expected, 0.5, 0.6);                                           // x ≥ 4 µm: half and the centre column
        }

        [Fact]
        public void P16_FiberCouplingOfAGaussianToItsOwnModeIsNearOne()
        {
            ComplexAmplitude field = Gaussian();
            // The mode diameter 2·w0 and the NA λ/(π·w0) describe the same Gaussian as the field.
            Assert.Equal(1, VL_Detectors.FiberCouplingEfficiency_ModeDiameter(field, 2 * Waist).Value, 6);
            Assert.Equal(1, VL_Detectors.FiberCouplingEfficiency_NumericalAperture(field, Lambda / (Math.PI * Waist)).Value, 6);
            Assert.Equal(1, VL_Detectors.FiberCouplingEfficiency(field, Gaussian()).Value, 9);
            // a mode of twice the waist: η = (2·w1·w2/(w1²+w2²))² = 0.64
            Assert.Equal(0.64, VL_Detectors.FiberCouplingEfficiency_ModeDiameter(field, 4 * Waist).Value, 3);
            // A tilt of sin θ = 0.05 leaves the phase fronts mismatched, and coupling drops below
            // one half.
            Assert.True(VL_Detectors.FiberCouplingEfficiency(Gaussian(tilt: Tilt), Gaussian()).Value < 0.5);
        }

        [Fact]
        public void P16_AberrationsOfASphericalWavefrontAndTheEyComponent()
        {
            // a round pupil of radius 25 µm with W = 0.1 µm·ρ⁴, polarized along y
            const double w040 = 0.1e-6, radius = 25e-6;
            ComplexAmplitude field = Gaussian(64);
            for (int y = 0; y < 64; y++)
                for (int x = 0; x < 64; x++)
                {
                    // ρ is the distance normalized to the 25 µm pupil, which is 25 samples.
                    double r = Math.Sqrt((x - 32) * (x - 32) + (y - 32) * (y - 32)) * Dx / radius;
                    // The phase is k·W(ρ); samples outside the pupil stay zero.
                    field[x, y] = r <= 1 ? Complex.Polar(1, 2 * Math.PI / Lambda * w040 * Math.Pow(r, 4)) : Complex.Zero;
                }
            field.JonesVector = new VectorC(Complex.Zero, Complex.One);

            List<PhysicalValue> seidel = VL_Detectors.SeidelAberrations(field, false, evaluateEy: true);
            Assert.Equal(w040, Value(seidel, "Seidel Spherical Aberration"), 8);
            Assert.True(Math.Abs(Value(seidel, "Seidel Coma")) < 1e-9);
            Assert.True(Math.Abs(Value(seidel, "Seidel Defocus")) < 5e-9);
            // the x component is zero: evaluating it is refused
            Assert.Throws<ArgumentException>(() => VL_Detectors.SeidelAberrations(field, false));

            List<PhysicalValue> zernike = VL_Detectors.ZernikeFringeAberrations(field, 10, false, evaluateEy: true);
            Assert.Equal(10, zernike.Count);                                  // radial order ≤ 3
            List<PhysicalValue> z16 = VL_Detectors.ZernikeFringeAberrations(field, 15, true, evaluateEy: true);
            Assert.Equal(15, z16.Count);                                      // radial order ≤ 4: includes Z9
            // Fringe Z9 = 6ρ⁴ - 6ρ² + 1 carries ρ⁴ with factor 6, so the coefficient is w040/6 ≈
            // 16.7 nm.
            Assert.Equal(w040 / 6, Value(z16, "Zernike Fringe Coefficient Z9"), 8);
            Assert.Equal(0, Value(z16, "Zernike Fringe Coefficient Z4"));    // spherical reference: no defocus
        }

        #endregion

        #region P17 detector results

        [Fact]
        public void P17_DetectorResultsAndWavelengthInformation()
        {
            var values = new List<PhysicalValue> { new PhysicalValue(0.5, PhysicalProperty.Efficiency, "η") };
            // Assert.Same requires the list to be stored as given, not copied.
            Assert.Same(values, VL_Detectors.CreateDetectorResult(values).Data);
            var complexValues = new List<PhysicalValueComplex> { new PhysicalValueComplex(new Complex(1, 2)) };
            Assert.Equal(new Complex(1, 2), ((PhysicalValueComplex)((List<PhysicalValueBase>)VL_Detectors.CreateDetectorResult(complexValues).Data)[0]).Value);
            Assert.Equal(2, ((List<PhysicalValueBase>)VL_Detectors.CreateDetectorResult(values[0], complexValues[0]).Data).Count);
            ComplexAmplitude document = Gaussian(16);
            Assert.Same(document, VL_Detectors.CreateDetectorResult(document, "Result", "Group").Data);

            DataArrayBase withWavelength = VL_Fields.ExtractSquaredAmplitude(Gaussian(16), VectorialComponents.Ex);
            var without = new DataArray1D(new[] { 1.0 }, PhysicalProperty.Undefined, "", 1, 0, PhysicalProperty.Length, "X", null, InterpolationMethod.Linear);
            Assert.Equal(Lambda, VL_Detectors.ReadWavelengthInformation(withWavelength));
            List<double> both = VL_Detectors.ReadWavelengthInformation(new List<DataArrayBase> { without, withWavelength });
            // Data without a wavelength yields NaN at its position, so the result keeps one entry
            // per input.
            Assert.True(double.IsNaN(both[0]));
            Assert.Equal(Lambda, both[1]);
        }

        #endregion
    }
}
