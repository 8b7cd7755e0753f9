using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using VirtualLab.Design.Core.IFTA;
using VirtualLab.Design.Core.OptiSLang;
using VirtualLab.Design.UI.IFTA;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.SupportFunctions;
using Xunit;

namespace VirtualLab.Tests
{
    /// <summary>IFTA design (D1), the optiSLang document (D2) and the high NA constraint's rules.</summary>
    public class DesignIftaTests
    {
        /// <summary>
        /// The maximum wave number below is derived from this as 2π / Wavelength.
        /// </summary>
        const double Wavelength = 532e-9;

        /// <summary>A phase-only beam splitter into five far-field spots, set up as the host example does.</summary>
        static IFTADocument beamSplitter(int n, double dx, int iterations)
        {
            var input = new ComplexAmplitude(new ComplexField(new Vector(n, n), true, PrecisionMode.Double, Complex.One), false)
            { SamplingDistance = new VectorD(dx, dx), Wavelength = Wavelength };
            var spots = new ComplexField(new Vector(n, n), true);
            // For n = 32: centre c = 16 and offset s = 4, giving spots at (16,16), (20,16),
            // (12,16), (16,20) and (16,12).
            int c = n / 2, s = n / 8;
            foreach (var (i, j) in new[] { (0, 0), (s, 0), (-s, 0), (0, s), (0, -s) })
                spots[c + i, c + j] = Complex.One;
            // The spectral sampling of an n-point FFT is 1/(n·dx). For n = 32 and dx = 0.2e-6 this
            // is 1 / 6.4e-6 = 156250.
            var desired = new ComplexAmplitude(spots, true) { SamplingDistance = new VectorD(1 / (n * dx), 1 / (n * dx)), Wavelength = Wavelength };
            // The seed is fixed so that the random start phase, and with it the asserted
            // efficiencies, are the same on every run.
            var random = new Random(3);
            var phase = new ComplexField(new Vector(n, n), false);
            for (int k = 0; k < n * n; k++)
                phase[k] = 2 * Math.PI * random.NextDouble();
            // An origin of -(n/2)·dx centres the grid. For n = 32 and dx = 0.2e-6 it starts at
            // -3.2e-6.
            var initialPhase = new DataArray2D(new ComplexFieldArray(phase), new[] { PhysicalProperty.Angle }, new[] { "Phase" },
                dx, -(n / 2) * dx, PhysicalProperty.Length, "x", dx, -(n / 2) * dx, PhysicalProperty.Length, "y");
            var constraints = new List<ConstraintBase> { new HighNABeamSplitterConstraint(iterations, 2 * Math.PI / Wavelength, 0.9, 0.05) };
            return new IFTADocument(input, new Transmission { UnwrappedPhase = initialPhase }, new DesiredOutputField(desired),
                new FFTPropagationOperator(), constraints);
        }

        static T lastShown<T>(string caption) where T : class
        {
            // First throws if no entry has this caption. The cast with "as" gives null when the
            // entry is not a T.
            return Globals.ActiveDocumentHistory.Entries((DocumentFilter)(-1)).First(e => e.Name == caption).Document as T;
        }

        static double[] values(DataArray1D data)
        {
            // Only the real part of the first data channel is read.
            return Enumerable.Range(0, data.NoOfDataPoints).Select(i => data.Data[0][i].Re).ToArray();
        }

        [Fact]
        public void D1_PerformIFTAButton_RaisesConversionEfficiencyAndSetsResultingField()
        {
            IFTADocument document = beamSplitter(32, 0.2e-6, 20);
            document.DesiredOutput.GetSpectralField()[20, 16] = new Complex(0.5, 0);
            var form = new FormIFTADocument(document, false, "", null);
            try
            {
                form.Show();
                // OfType on Controls looks only at the form's direct children. Single throws
                // unless exactly one of them is labelled "Perform IFTA".
                Button perform = form.Controls.OfType<Button>().Single(b => b.Text == "Perform IFTA");
                perform.PerformClick();
            }
            finally
            {
                // Closing in finally keeps a failed click from leaving the form open. The asserts
                // below read the document and the history, not the form.
                form.Close();
                form.Dispose();
            }

            Assert.NotNull(document.ResultingField);
            Assert.True(document.ResultingField.IsSpectral);
            Assert.NotNull(lastShown<object>("Signal Region"));
            Assert.IsType<DataArray2D>(lastShown<object>("Final Transmission"));
            double[] efficiency = values(lastShown<DataArray1D>("Conversion Efficiency"));
            double[] uniformity = values(lastShown<DataArray1D>("Uniformity"));
            // There is one value per iteration, and beamSplitter was given 20 iterations.
            Assert.Equal(20, efficiency.Length);
            Assert.Equal(20, uniformity.Length);
            // After 20 iterations the efficiency must exceed 0.8 and have risen by more than 0.5
            // since the first iteration.
            Assert.True(efficiency.Last() > 0.8 && efficiency.Last() > efficiency.First() + 0.5,
                "efficiency " + string.Join(" ", efficiency.Select(v => v.ToString("F3"))));
            Assert.True(uniformity.Last() < 0.1, "uniformity error " + uniformity.Last());
            // the spots carry most of the resulting far field's power
            ComplexAmplitude result = document.ResultingField, desired = document.DesiredOutput.GetSpectralField();
            Assert.Equal(new Complex(0.5, 0), desired[20, 16]);
            double total = 0, inSpots = 0;
            // k % 32 and k / 32 walk all 32×32 points. Norm is the squared magnitude, so the sums
            // are powers.
            for (int k = 0; k < 32 * 32; k++)
            {
                total += result[k % 32, k / 32].Norm();
                inSpots += desired[k % 32, k / 32].Norm() > 0 ? result[k % 32, k / 32].Norm() : 0;
            }
            Assert.True(inSpots / total > 0.6, "power on the spots " + inSpots / total);
        }

        [Fact]
        public void D1_OneDimensionalDesign_RunsThroughThe1DBranches()
        {
            int n = 64;
            double dx = 0.2e-6;
            var input = new ComplexAmplitude(new ComplexField(new Vector(n, 1), true, PrecisionMode.Double, Complex.One), false)
            { SamplingDistance = new VectorD(dx, dx), Wavelength = Wavelength };
            // This is a 1D field: n×1 points, with spots at 26, 32 and 38 for n = 64.
            var spots = new ComplexField(new Vector(n, 1), true);
            foreach (int i in new[] { -6, 0, 6 })
                spots[n / 2 + i, 0] = Complex.One;
            // The single row has no real y sampling, so 1 stands there.
            var desired = new ComplexAmplitude(spots, true) { SamplingDistance = new VectorD(1 / (n * dx), 1), Wavelength = Wavelength };
            var random = new Random(2);
            var phase = phase1D(Enumerable.Range(0, n).Select(i => 2 * Math.PI * random.NextDouble()).ToArray(), dx);
            var document = new IFTADocument(input, new Transmission { UnwrappedPhase = phase }, new DesiredOutputField(desired), new FFTPropagationOperator(),
                new List<ConstraintBase> { new HighNABeamSplitterConstraint(15, 2 * Math.PI / Wavelength, 0.9, 0.05) });

            document.PerformIFTA();
            Assert.Equal(n, document.ResultingField.SamplingPoints.X);
            Assert.IsType<DataArray1D>(document.CurrentTransmission.UnwrappedPhase);
            double[] efficiency = values(lastShown<DataArray1D>("Conversion Efficiency"));
            Assert.True(efficiency.Last() > efficiency.First() + 0.3, string.Join(" ", efficiency.Select(v => v.ToString("F3"))));
        }

        [Fact]
        public void D1_SaveWritesIftaFileThatReadsBack()
        {
            IFTADocument document = beamSplitter(16, 0.2e-6, 3);
            // A fixed name in the temp folder. The finally block deletes it even when an assert
            // fails.
            string file = Path.Combine(Path.GetTempPath(), "design-ifta-test." + IFTADocument.FileExtensionString);
            try
            {
                document.Save(file);
                IFTADocument loaded = DocumentFile.Load<IFTADocument>(file);

                Assert.Equal(DocumentType.IFTA_OPTIMIZATION, loaded.TypeOfDocument);
                Assert.Equal("ifta", loaded.FileExtension);
                Assert.Equal(document.InputField.SamplingPoints, loaded.InputField.SamplingPoints);
                var before = (DataArray2D)document.InitialTransmission.UnwrappedPhase;
                var after = (DataArray2D)loaded.InitialTransmission.UnwrappedPhase;
                Assert.Equal(before.Data[0][5, 7], after.Data[0][5, 7]);
                Assert.Equal(document.DesiredOutput.GetSpectralField()[8, 8], loaded.DesiredOutput.GetSpectralField()[8, 8]);
                // The loaded document must be complete enough to run, not only to compare.
                loaded.PerformIFTA();
                Assert.NotNull(loaded.ResultingField);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void D1_CloneAndFormCopyAreIndependent_RefIsTheShownDocument()
        {
            IFTADocument document = beamSplitter(16, 0.2e-6, 2);
            // This is set before cloning so that the clone has to carry the non-default choice
            // over.
            document.AllowScaleFreedom = false;
            var clone = (IFTADocument)document.Clone();
            // the clone keeps the document's propagation operator and scale freedom
            var propagation = typeof(IFTADocument).GetField("_propagationOperator", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // The propagation operator is shared by reference, not copied.
            Assert.Same(propagation.GetValue(document), propagation.GetValue(clone));
            Assert.False(clone.AllowScaleFreedom);
            // The input field and the phase are separate objects in the clone, but their sample
            // values are equal.
            Assert.NotSame(document.InputField, clone.InputField);
            Assert.NotSame(document.InitialTransmission.UnwrappedPhase, clone.InitialTransmission.UnwrappedPhase);
            Assert.Equal(document.InputField[3, 3], clone.InputField[3, 3]);
            // running the clone leaves the original's phase untouched
            var phase = (DataArray2D)document.InitialTransmission.UnwrappedPhase;
            Complex value = phase.Data[0][4, 4];
            clone.PerformIFTA();
            Assert.NotNull(clone.ResultingField);
            Assert.Null(document.ResultingField);
            // Running the clone must not write into the original's phase data.
            Assert.Equal(value, phase.Data[0][4, 4]);

            using (var form = new FormIFTADocument(document, false, "", null))
            {
                Assert.Same(document, form.GetDocumentRef());
                var copy = form.GetDocumentCopy() as IFTADocument;
                Assert.NotNull(copy);
                Assert.NotSame(document, copy);
            }
            // When the second argument is true, the form shows a copy rather than the passed
            // document.
            using (var form = new FormIFTADocument(document, true, "", null))
                Assert.NotSame(document, form.ShownDocument);
        }

        [Fact]
        public void D1_LocallyPolarizedDesiredOutputIsRefused()
        {
            IFTADocument document = beamSplitter(16, 0.2e-6, 2);
            var ex = new ComplexField(new Vector(16, 16), true, PrecisionMode.Double, Complex.One);
            var ey = new ComplexField(new Vector(16, 16), true, PrecisionMode.Double, Complex.One);
            document.DesiredOutput = new DesiredOutputField(new ComplexAmplitude(ex, ey));
            var error = Assert.Throws<ArgumentException>(() => document.PerformIFTA());
            // The message is compared exactly, so rewording it breaks this test.
            Assert.Equal("Desired Output Field must be globally polarized", error.Message);
            Assert.Null(document.ResultingField);
        }

        [Fact]
        public void D2_OptimizeWithOptiSLangShowsDocumentForTheSetup()
        {
            var setup = new Lightpath();
            setup.AddLightPathElement(new PlaneWaveLightSourceLPE(), new PointF(0, 0));
            OptiSLangSupport.OptimizeWithOptiSLang_GUI(setup);

            var shown = Globals.ActiveDocumentHistory.GetLastDocument() as OptiSLangOptimization;
            Assert.NotNull(shown);
            Assert.Equal(DocumentType.OptiSLangOptimization, shown.TypeOfDocument);
            Assert.Equal("oso", shown.FileExtension);
            var field = typeof(OptiSLangOptimization).GetField("_opticalSetup", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // The optiSLang document holds the setup by reference, not as a copy.
            Assert.Same(setup, field.GetValue(shown));
        }

        #region constraint rules

        /// <summary>A 1D field of the given samples, spatial or spectral.</summary>
        static ComplexAmplitude field1D(Complex[] samples, bool spectral, double dx = 1e-6)
        {
            var f = new ComplexField(new Vector(samples.Length, 1), true);
            for (int i = 0; i < samples.Length; i++)
                f[i, 0] = samples[i];
            // Both dx and the wavelength are set, so the constraint can work out wave numbers.
            return new ComplexAmplitude(f, spectral) { SamplingDistance = new VectorD(dx, dx), Wavelength = Wavelength };
        }

        static DataArray1D phase1D(double[] phase, double dx)
        {
            return new DataArray1D(phase, PhysicalProperty.Angle, "Phase", dx, -(phase.Length / 2) * dx, PhysicalProperty.Length, "x", null, InterpolationMethod.Linear);
        }

        /// <summary>
        /// The constraint is built with a single iteration.
        /// </summary>
        static HighNABeamSplitterConstraint constraint(double maximumWaveNumber, double smooth, double delta, ComplexAmplitude desired, DataArrayBase phase)
        {
            var c = new HighNABeamSplitterConstraint(1, maximumWaveNumber, smooth, delta);
            c.InitializeTransmissionAndDesiredOutputField(new DesiredOutputField(desired), new Transmission { UnwrappedPhase = phase });
            return c;
        }

        [Fact]
        public void SmoothProjection_BlendsNormalizedAndDesiredIntensity_KeepsPhase_AndStepsTheParameter()
        {
            // Squared magnitudes are 4, 1, 0.25 and 0, so the maximum is 4.
            Complex[] current = { Complex.Polar(2, 0.3), Complex.Polar(1, -1.2), Complex.Polar(0.5, 2.5), Complex.Zero };
            // Squared magnitudes are 1, 0, 1 and 4, so the maximum is also 4.
            Complex[] desired = { 1, 0, 1, 2 };
            var c = constraint(1e9, 0.9, 0.1, field1D(desired, true), phase1D(new double[4], 1e-6));

            ComplexAmplitude result = c.ApplyInSignalDomain(field1D(current, true), out double change);
            Assert.Equal(100.0, change);
            for (int i = 0; i < 4; i++)
            {
                // both intensities are normalized to their maximum (4) before the blend
                double expected = 0.9 * current[i].Norm() / 4.0 + 0.1 * desired[i].Norm() / 4.0;
                Assert.Equal(expected, result[i, 0].Norm(), 10);
                // At zero amplitude the phase is undefined, so it is checked only where the
                // amplitude is non-zero.
                if (current[i].Abs() > 0)
                    Assert.Equal(current[i].Arg(), result[i, 0].Arg(), 10);
            }

            // the parameter fell by delta: the second call weighs the current intensity with 0.8
            result = c.ApplyInSignalDomain(field1D(current, true), out change);
            // Point 1: 0.8·1/4 + 0.2·0 = 0.2.
            Assert.Equal(0.8 * 1 / 4.0 + 0.2 * 0, result[1, 0].Norm(), 10);
        }

        [Fact]
        public void PhaseFilter1D_PassesWaveNumbersBelowTheMaximum_ScalesThoseAtOrAboveByMaxOverK()
        {
            int n = 64;
            // dk is the spectral step of an n-point grid: 2π/(64·1e-6) ≈ 98175. The cut-off is
            // kMax = 10·dk.
            double dx = 1e-6, dk = 2 * Math.PI / (n * dx), kMax = 10 * dk;
            var random = new Random(5);
            // Phases lie in [-0.5, 0.5).
            double[] phase = Enumerable.Range(0, n).Select(i => random.NextDouble() - 0.5).ToArray();
            // delta = 0, so the blend parameter does not change during the call.
            var c = constraint(kMax, 0.9, 0, field1D(new Complex[n], true), phase1D(phase, dx));

            // the field behind the element has exactly the element's phase: no phase error, only the filter acts
            ComplexAmplitude result = c.ApplyInTransmissionDomain(field1D(phase.Select(p => Complex.Polar(3, p)).ToArray(), false, dx));
            var filtered = (DataArray1D)c.CurrentTransmission.UnwrappedPhase;
            var before = (DataArray1D)DataArrayManipulations.FourierTransformationOfDataArray(phase1D(phase, dx), false, false);
            var after = (DataArray1D)DataArrayManipulations.FourierTransformationOfDataArray(filtered, false, false);
            for (int i = 0; i < n; i++)
            {
                double k = Math.Abs(before.CoordinateOfDataPointIndex(i).Value);
                // Components at or above kMax are scaled by kMax/k. For example, k = 20·dk is
                // halved.
                Complex expected = before.Data[0][i] * (k >= kMax ? kMax / k : 1);
                Assert.Equal(expected.Re, after.Data[0][i].Re, 12);
                Assert.Equal(expected.Im, after.Data[0][i].Im, 12);
            }
            // phase-only element: unit amplitude carrying the filtered phase
            for (int i = 0; i < n; i++)
            {
                // Unit amplitude follows from the default phase-only element, as the next test
                // shows by turning it off.
                Assert.Equal(1.0, result[i, 0].Abs(), 9);
                Assert.Equal(filtered.Data[0][i].Re, result[i, 0].Arg(), 9);
            }
        }

        [Fact]
        public void PhaseFilter2D_CutsOffByTheRadialWaveNumber()
        {
            int n = 32;
            double dx = 1e-6, dk = 2 * Math.PI / (n * dx);
            double kMax = 8 * dk;
            // (6, 6)·dk: each component is below the maximum, the radius 8.49·dk is above it
            Func<int, int, double> phaseAt = (i, j) => 0.5 * Math.Cos(6 * dk * (i - n / 2) * dx + 6 * dk * (j - n / 2) * dx) + 0.2 * Math.Cos(4 * dk * (i - n / 2) * dx);
            var phase = new ComplexField(new Vector(n, n), false);
            var fieldBehind = new ComplexField(new Vector(n, n), true);
            for (int j = 0; j < n; j++)
                for (int i = 0; i < n; i++)
                {
                    phase[i, j] = phaseAt(i, j);
                    fieldBehind[i, j] = Complex.Polar(1, phaseAt(i, j));
                }
            var data = new DataArray2D(new ComplexFieldArray(phase), new[] { PhysicalProperty.Angle }, new[] { "Phase" },
                dx, -(n / 2) * dx, PhysicalProperty.Length, "x", dx, -(n / 2) * dx, PhysicalProperty.Length, "y");
            var desired = new ComplexAmplitude(new ComplexField(new Vector(n, n), true), true);
            var c = constraint(kMax, 0.9, 0, desired, data);

            c.ApplyInTransmissionDomain(new ComplexAmplitude(fieldBehind, false) { SamplingDistance = new VectorD(dx, dx) });
            var filtered = (DataArray2D)c.CurrentTransmission.UnwrappedPhase;
            // The radius is √72·dk ≈ 8.49·dk, so the (6,6) term is scaled by about 8/8.49 ≈ 0.943.
            // The 4·dk term along x lies below the cut-off and passes unchanged.
            double scale = kMax / (6 * dk * Math.Sqrt(2));
            // The steps of 3 and 5 check a spread subset of the grid.
            for (int j = 0; j < n; j += 3)
                for (int i = 0; i < n; i += 5)
                {
                    double expected = 0.5 * scale * Math.Cos(6 * dk * (i - n / 2) * dx + 6 * dk * (j - n / 2) * dx) + 0.2 * Math.Cos(4 * dk * (i - n / 2) * dx);
                    Assert.Equal(expected, filtered.Data[0][i, j].Re, 9);
                }
        }

        [Fact]
        public void PhaseError_IsAddedToTheUnwrappedPhase_WhichMayExceedTwoPi()
        {
            int n = 8;
            double dx = 1e-6;
            // kMax = 1e12 is far above any wave number on this grid, and a constant phase has only
            // k = 0, so the filter leaves the phase alone.
            var c = constraint(1e12, 0.9, 0, field1D(new Complex[n], true), phase1D(Enumerable.Repeat(7.0, n).ToArray(), dx));
            // behind the element the phase is 7.1 (seen wrapped as 7.1 - 2π)
            c.ApplyInTransmissionDomain(field1D(Enumerable.Repeat(Complex.Polar(1, 7.1), n).ToArray(), false, dx));
            var phase = (DataArray1D)c.CurrentTransmission.UnwrappedPhase;
            for (int i = 0; i < n; i++)
                Assert.Equal(7.1, phase.Data[0][i].Re, 9);
        }

        [Fact]
        public void AmplitudeAndPhaseElement_KeepsTheAmplitudeBehindIt()
        {
            int n = 8;
            double dx = 1e-6;
            var c = constraint(1e12, 0.9, 0, field1D(new Complex[n], true), phase1D(new double[n], dx));
            // With this off, the element keeps the amplitude of the field behind it instead of
            // unit amplitude.
            c.PhaseOnlyElement = false;
            Complex[] behind = Enumerable.Range(0, n).Select(i => Complex.Polar(0.5 + i, 0.25)).ToArray();
            ComplexAmplitude result = c.ApplyInTransmissionDomain(field1D(behind, false, dx));
            for (int i = 0; i < n; i++)
            {
                // Amplitudes run from 0.5 to 7.5, all with phase 0.25.
                Assert.Equal(0.5 + i, result[i, 0].Abs(), 9);
                Assert.Equal(0.25, result[i, 0].Arg(), 9);
            }
        }

        [Fact]
        public void OneDimensionalFieldsAlongY_AreTransposedToRunAlongX()
        {
            var alongY = new ComplexAmplitude(new ComplexField(new Vector(1, 8), true, PrecisionMode.Double, Complex.One), true);
            var desired = new DesiredOutputField(alongY);
            // A 1×8 field comes back as 8×1.
            Assert.Equal(8, desired.GetSpectralField().SamplingPoints.X);
            Assert.Equal(1, desired.GetSpectralField().SamplingPoints.Y);
        }

        [Fact]
        public void Transmission_AcceptsOnlyGriddedPhase_AndClonesWithoutOne()
        {
            var gridLess = new DataArrayGridLess(new ComplexField(new Vector(2, 3), false), new[] { PhysicalProperty.Length, PhysicalProperty.Length },
                new[] { "x", "y" }, new ComplexField1DArray(new ComplexField(new Vector(3, 1), false)), new[] { PhysicalProperty.Angle }, new[] { "Phase" });
            var error = Assert.Throws<ArgumentException>(() => new Transmission { UnwrappedPhase = gridLess });
            // The message is compared exactly, so rewording it breaks this test.
            Assert.Equal("Smooth Input Phase must be a gridded data array.", error.Message);
            // a transmission whose phase was never set clones to another such transmission
            Assert.Null(((Transmission)new Transmission().Clone()).UnwrappedPhase);
        }

        #endregion
    }
}
