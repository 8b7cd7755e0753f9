using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using VirtualLab.Design.Core.Lightguide;
using VirtualLab.Design.UI.Lightguide;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.GeometryDescription;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.SupportFunctions;
using VirtualLabAPI.Core.VLCopyProtection;
using VirtualLabAPI.UI.BasicUI;
using Xunit;

namespace VirtualLab.Tests
{
    /// <summary>
    /// The layout design (D4) and k-layout (D5) calculators. The licence refuses them, so each test starts behind
    /// the check: the calculator is created without its constructor and its inputs are set through its properties.
    /// </summary>
    public class LayoutTests
    {
        const double Wavelength = 532e-9;

        static double Deg(double degree) => degree * Math.PI / 180;

        /// <summary>A k-layout generator behind the licence check, with the inputs its constructor would give.</summary>
        public static KLayoutDiagramGenerator NewKLayout()
        {
            var g = (KLayoutDiagramGenerator)FormatterServices.GetUninitializedObject(typeof(KLayoutDiagramGenerator));
            g.Wavelength = Wavelength;
            g.SurroundingMedium = PublicResources.Medium_StandardAir;
            g.LightGuideMedium = PublicResources.Medium_S_LAH79;
            g.FieldOfViewExtension = new VectorD(Deg(32), Deg(18));
            g.FieldOfViewOffset = new VectorD(0, 0);
            g.IncouplingGratingPeriod = 380e-9;
            g.IncouplingGratingOrder = 1;
            g.EyePupilGratingPeriod = 268.7e-9;
            g.EyePupilGratingOrientation = Deg(-45);
            g.EyePupilGratingOrder = -1;
            g.OutcouplingGratingPeriod = 380e-9;
            g.OutcouplingGratingOrientation = Deg(-90);
            g.OutcouplingGratingOrder = 1;
            g.AccuracyFactorVisualization = 1;
            g.DrawFilledAreaForFOVBox = true;
            return g;
        }

        /// <summary>A layout design behind the licence check, with the inputs its constructor would give.</summary>
        public static LayoutDesign NewLayoutDesign()
        {
            var d = (LayoutDesign)FormatterServices.GetUninitializedObject(typeof(LayoutDesign));
            d.Wavelength = Wavelength;
            d.FieldOfViewExtension = new VectorD(Deg(32), Deg(18));
            d.FieldOfViewOffset = new VectorD(0, 0);
            d.IncouplingGratingOrientation = 0;
            d.EyePupilGratingPeriod = 268.7e-9;
            d.EyePupilGratingOrientation = Deg(-45);
            d.OutcouplingGratingPeriod = 380e-9;
            d.OutcouplingGratingOrientation = Deg(-90);
            d.SurroundingMedium = PublicResources.Medium_StandardAir;
            d.LightGuideMedium = PublicResources.Medium_S_LAH79;
            d.SizeOfEyeBox = new VectorD(9e-3, 9e-3);
            d.AbsolutePositionIncoupling = new VectorD(-10e-3, -10e-3);
            d.ThicknessOfLightGuide = 0.5e-3;
            d.RelativePositionIncouplingToOutcoupling = new VectorD(11e-3, 14e-3);
            d.BeamSize = new VectorD(1e-3, 1e-3);
            d.FixedIncouplingPeriod = true;
            d.IncouplingGratingPeriod = 380e-9;
            d.DesiredModeDensity = 0.005;
            d.EyePupilGratingDeflectionAngle = Deg(90);
            return d;
        }

        /// <summary>The points of one group of a k-layout (1, 2 light circles, 3 field of view, 4-6 after each grating).</summary>
        static List<VectorD> Group(DataArrayGridLess diagram, int index) =>
            Enumerable.Range(0, diagram.NoOfDataPoints).Where(i => diagram.Data[0][i].Re == index)
                .Select(i => new VectorD(diagram.Coordinates[0, i].Re, diagram.Coordinates[1, i].Re)).ToList();

        static object LastShown(string name) =>
            Globals.ActiveDocumentHistory.Entries((DocumentFilter)(-1)).LastOrDefault(e => e.Name == name).Document;

        /// <summary>
        /// Posts to the thread of the given control. Mono's WindowsFormsSynchronizationContext posts to the thread that
        /// created the first control of the process, which need not be the thread this test pumps.
        /// </summary>
        internal sealed class ControlThreadContext : SynchronizationContext
        {
            readonly Control _control;
            public ControlThreadContext(Control control) { _control = control; }
            public override void Post(SendOrPostCallback d, object state) { _control.BeginInvoke(d, state); }
        }

        /// <summary>Opens the control in a window, clicks "Create Result" and pumps messages until the run has ended.</summary>
        static void CreateResult(Control control)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            using (var form = new Form { Width = control.Width + 20, Height = control.Height + 40 })
            {
                form.Controls.Add(control);
                form.Show();
                ButtonStartStop button = control.Controls.OfType<ButtonStartStop>().Single();
                Assert.Equal("Create Result", button.Text);
                // the run's continuation after its await must come back to this thread, which pumps the messages below
                SynchronizationContext.SetSynchronizationContext(new ControlThreadContext(form));
                try
                {
                    button.PerformClick();
                    DateTime end = DateTime.Now.AddSeconds(60);
                    while (button.IsRunning && DateTime.Now < end)
                        Application.DoEvents();
                }
                finally { SynchronizationContext.SetSynchronizationContext(previous); }
                Assert.False(button.IsRunning);
            }
        }

        [Fact]
        public void LicenceRefusesBothCalculators()
        {
            Assert.Throws<VirtualLabLicenseException>(() => new LayoutDesign());
            Assert.Throws<VirtualLabLicenseException>(() => new KLayoutDiagramGenerator());
        }

        [Fact]
        public void D5_CreateResultShowsKLayout()
        {
            KLayoutDiagramGenerator g = NewKLayout();
            CreateResult(new ControlKLayoutDiagramCalculator(g));

            var diagram = LastShown("k-Layout") as DataArrayGridLess;
            Assert.NotNull(diagram);
            Assert.Equal(new[] { "Kx", "Ky" }, diagram.CommentsOfCoordinates);
            // the light circles have the wave numbers of air and of the light guide glass
            double kGlass = 2 * Math.PI * g.LightGuideMedium.GetRealRefractiveIndex(Wavelength) / Wavelength;
            Assert.All(Group(diagram, 2), p => Assert.Equal(kGlass, p.Abs(), 6));
            // each grating shifts the field of view by its grating vector: the incoupling one by 2π/380 nm along x
            List<VectorD> fov = Group(diagram, 3), afterIncoupling = Group(diagram, 4);
            Assert.Equal(fov.Count, afterIncoupling.Count);
            Assert.Equal(2 * Math.PI / 380e-9, afterIncoupling[7].X - fov[7].X, 3);
            Assert.Equal(fov[7].Y, afterIncoupling[7].Y, 3);
        }

        [Fact]
        public void KLayoutControl_LogsAFailedGenerationAndIsReadyAgain()
        {
            KLayoutDiagramGenerator g = NewKLayout();
            g.AccuracyFactorVisualization = 0;
            string output = PropagationTests.CaptureConsole(() => CreateResult(new ControlKLayoutDiagramCalculator(g)));
            Assert.Contains("k-Layout generation failed: ", output);
        }

        /// <summary>
        /// Runs the layout design behind both licence checks: GenerateLightPathBySurfaceLayout computes the layout and
        /// then meets the k-layout generator's check; behind it, the generator gets the inputs the design gives it,
        /// and the light path is built by the design's next step.
        /// </summary>
        static Lightpath DesignBehindChecks(LayoutDesign d, out DataArrayGridLess kLayout)
        {
            var refusal = Assert.Throws<VirtualLabLicenseException>(() => d.GenerateLightPathBySurfaceLayout());
            Assert.Contains("VirtualLab_Wide_Field_of_View_Visualization_and_Configuration", refusal.Message);
            var lightPath = (Lightpath)typeof(LayoutDesign).GetMethod("generateLightPath", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(d, null);
            KLayoutDiagramGenerator g = NewKLayout();
            g.Wavelength = d.Wavelength;
            g.SurroundingMedium = d.SurroundingMedium;
            g.LightGuideMedium = d.LightGuideMedium;
            g.FieldOfViewExtension = d.FieldOfViewExtension;
            g.FieldOfViewOffset = d.FieldOfViewOffset;
            g.IncouplingGratingPeriod = Regions(lightPath)[1].Period.X;
            g.IncouplingGratingOrientation = d.IncouplingGratingOrientation;
            g.EyePupilGratingPeriod = d.EyePupilGratingPeriod;
            g.EyePupilGratingOrientation = d.EyePupilGratingOrientation;
            g.OutcouplingGratingPeriod = d.OutcouplingGratingPeriod;
            g.OutcouplingGratingOrientation = d.OutcouplingGratingOrientation;
            g.OutcouplingGratingOrder = -1;
            kLayout = g.GenerateKLayoutDiagram();
            return lightPath;
        }

        static WaveGuideComponentLPE LightGuide(Lightpath lightPath) =>
            Enumerable.Range(0, lightPath.NumberOfElements).Select(i => lightPath[i]).OfType<WaveGuideComponentLPE>().Single();

        /// <summary>The grating regions on the light guide's first surface: 1 incoupling, 2 eye pupil expander, 3 outcoupling.</summary>
        static Dictionary<int, GratingRegion> Regions(Lightpath lightPath) =>
            ((BoundaryOperatorSurfaceWithGratingLayout)LightGuide(lightPath).GeometryOfComponent.ListOfBoundarySegments[0].Operator)
                .SurfaceLayoutOfOperator.SurfaceRegions.ToDictionary(r => r.Key, r => (GratingRegion)r.Value);

        /// <summary>Sum of the grating vectors of the three regions times the orders the light takes (+1, −1, −1).</summary>
        static double OpenLoop(Dictionary<int, GratingRegion> regions)
        {
            VectorD sum = new VectorD(0, 0);
            foreach (var (key, order) in new[] { (1, 1), (2, -1), (3, -1) })
                sum = sum + order * 2 * Math.PI / regions[key].Period.X * new VectorD(Math.Cos(regions[key].OrientationAngle), Math.Sin(regions[key].OrientationAngle));
            return sum.Abs();
        }

        [Fact]
        public void D4_LayoutDesignBuildsLightGuideWithThreeGratings()
        {
            LayoutDesign d = NewLayoutDesign();
            Lightpath lightPath = DesignBehindChecks(d, out DataArrayGridLess kLayout);

            Assert.Equal(5, lightPath.NumberOfElements);
            Assert.Equal(2, lightPath.Linkages.Count);
            Assert.Equal("TrOut #1", lightPath.Linkages[1].FromChannel);
            Assert.Equal(0.5e-3, LightGuide(lightPath).GeometryOfComponent.ListOfBoundarySegments[1].CoordinateSystem.Origin.Coordinates.Z);
            Assert.Equal("S-LAH79", LightGuide(lightPath).GeometryOfComponent.MediaList[1].ToString());
            Assert.Equal("Standard Air", lightPath[lightPath.Linkages[1].ToIndex].EmbeddingMedium.ToString());
            Dictionary<int, GratingRegion> regions = Regions(lightPath);
            // 380 nm at 0° in, 380 nm at 90° out, and between them 380 nm/√2 at −45°
            Assert.Equal(380e-9, regions[1].Period.X, 15);
            Assert.Equal(380e-9, regions[3].Period.X, 15);
            Assert.Equal(Deg(90), regions[3].OrientationAngle, 12);
            Assert.Equal(380e-9 / Math.Sqrt(2), regions[2].Period.X, 15);
            Assert.Equal(Deg(-45), regions[2].OrientationAngle, 12);
            Assert.True(OpenLoop(regions) < 1e-6);
            // the gratings sit where the design puts them: incoupling around (−10, −10) mm, outcoupling 11 mm, 14 mm from it
            Assert.Equal(-10e-3, regions[1].GeometricRegion.AxisAlignedBoundingBox.Center.X, 12);
            Assert.Equal(4e-3, regions[3].GeometricRegion.AxisAlignedBoundingBox.Center.Y, 12);
            // the k-layout closes: after the three gratings the field of view is where it started
            List<VectorD> start = Group(kLayout, 3), end = Group(kLayout, 6);
            Assert.All(Enumerable.Range(0, start.Count), i => Assert.True((start[i] - end[i]).Abs() < 1e-3));
        }

        [Fact]
        public void D4_FreeIncouplingPeriodMeetsTheGratingEquationAtTheUpperRightCorner()
        {
            var periods = new List<double>();
            foreach (var (wavelength, fovX) in new[] { (532e-9, 32.0), (633e-9, 32.0), (532e-9, 24.0) })
            {
                LayoutDesign d = NewLayoutDesign();
                d.Wavelength = wavelength;
                d.FieldOfViewExtension = new VectorD(Deg(fovX), Deg(18));
                d.FixedIncouplingPeriod = false;
                Dictionary<int, GratingRegion> regions = Regions(DesignBehindChecks(d, out _));

                // the incoupling period is the designed one, which the outcoupling grating repeats
                Assert.Equal(regions[3].Period.X, regions[1].Period.X, 15);
                Assert.NotEqual(380e-9, regions[1].Period.X);
                Assert.True(OpenLoop(regions) < 1e-6);
                // the upper-right corner leaves the incoupling grating in the guided direction set by thickness and mode density
                double kAir = 2 * Math.PI * d.SurroundingMedium.GetRealRefractiveIndex(wavelength) / wavelength;
                double kGlass = 2 * Math.PI * d.LightGuideMedium.GetRealRefractiveIndex(wavelength) / wavelength;
                double guided = kGlass * Math.Sin(Math.PI / 2 - Math.Atan2(0.5e-3, 0.5 * 0.005));
                Assert.Equal(1, DiffractedWaveNumber(Deg(fovX / 2), Deg(9), regions[1].Period.X, kAir) / guided, 12);
                periods.Add(regions[1].Period.X);
            }
            // wavelength and field of view change the period
            Assert.Equal(3, periods.Distinct().Count());
        }

        [Fact]
        public void D4_CreateResultMeetsTheKLayoutLicenceCheck()
        {
            string output = PropagationTests.CaptureConsole(() => CreateResult(new ControlLayoutDesignCalculator(NewLayoutDesign())));
            Assert.Contains("Design failed: No valid licence for the toolbox \"VirtualLab_Wide_Field_of_View_Visualization_and_Configuration\"", output);
        }

        [Fact]
        public void FilledAndOutlineFieldOfViewBoxReachTheSameCorners()
        {
            KLayoutDiagramGenerator g = NewKLayout();
            g.DrawFilledAreaForFOVBox = true;
            List<VectorD> filled = Group(g.GenerateKLayoutDiagram(), 3);
            g.DrawFilledAreaForFOVBox = false;
            List<VectorD> outline = Group(g.GenerateKLayoutDiagram(), 3);

            Assert.Equal(51 * 51, filled.Count);
            Assert.Equal(4 * 51, outline.Count);
            // the field of view 32° × 18° reaches sin 16°·k in x on both sides, in the filled box as in the outline
            double k = 2 * Math.PI * g.SurroundingMedium.GetRealRefractiveIndex(Wavelength) / Wavelength;
            DirectionConversion.UnitVectorFromCartesianAngles(Deg(16), 0, out Vector3D edge);
            foreach (List<VectorD> box in new[] { filled, outline })
            {
                Assert.Equal(edge.X * k, box.Max(p => p.X), 3);
                Assert.Equal(-edge.X * k, box.Min(p => p.X), 3);
                Assert.Equal(outline.Max(p => p.Y), box.Max(p => p.Y), 3);
                Assert.Equal(outline.Min(p => p.Y), box.Min(p => p.Y), 3);
            }
        }

        /// <summary>The transverse wave number after the +1st order of an x grating of the period, for a field-of-view point.</summary>
        static double DiffractedWaveNumber(double alpha, double beta, double period, double k)
        {
            DirectionConversion.UnitVectorFromCartesianAngles(alpha, beta, out Vector3D u);
            return new VectorD(u.X * k + 2 * Math.PI / period, u.Y * k).Abs();
        }

        [Theory]
        [InlineData(0, 0)]
        [InlineData(0, -5)]
        [InlineData(3, 5)]
        public void PeriodRangeCouplesEveryFieldOfViewCorner(double offsetX, double offsetY)
        {
            double nAir = PublicResources.Medium_StandardAir.GetRealRefractiveIndex(Wavelength);
            double nGlass = PublicResources.Medium_S_LAH79.GetRealRefractiveIndex(Wavelength);
            VectorD fov = new VectorD(Deg(32), Deg(18)), offset = new VectorD(Deg(offsetX), Deg(offsetY));
            VectorD range = KLayoutDiagramGenerator.CalculateMinMaxPeriodForFOVIncoupling(Wavelength, nAir, nGlass, fov, offset);

            Assert.True(range.X < range.Y);
            double kAir = 2 * Math.PI * nAir / Wavelength, kGlass = 2 * Math.PI * nGlass / Wavelength;
            // at both ends of the range every corner is diffracted into a guided wave: beyond the air circle, inside the glass circle
            foreach (double period in new[] { range.X, range.Y })
                foreach (var (sx, sy) in new[] { (1, 1), (1, -1), (-1, 1), (-1, -1) })
                {
                    double k = DiffractedWaveNumber(sx * fov.X / 2 + offset.X, sy * fov.Y / 2 + offset.Y, period, kAir);
                    Assert.InRange(k, kAir * (1 - 1e-9), kGlass * (1 + 1e-9));
                }
            // the lower end is set by a right corner reaching the glass circle
            double kCorner = Math.Max(DiffractedWaveNumber(fov.X / 2 + offset.X, fov.Y / 2 + offset.Y, range.X, kAir),
                DiffractedWaveNumber(fov.X / 2 + offset.X, -fov.Y / 2 + offset.Y, range.X, kAir));
            Assert.Equal(1, kCorner / kGlass, 9);
        }

        [Fact]
        public void PeriodRangeRefusesAFieldOfViewNoPeriodCouples()
        {
            double nGlass = PublicResources.Medium_S_LAH79.GetRealRefractiveIndex(Wavelength);
            var e = Assert.Throws<ArgumentException>(() => KLayoutDiagramGenerator.CalculateMinMaxPeriodForFOVIncoupling(
                Wavelength, 1.0, 1.5, new VectorD(Deg(60), Deg(30)), new VectorD(0, 0)));
            Assert.Contains("can not be handled", e.Message);
            Assert.NotNull(KLayoutDiagramGenerator.CalculateMinMaxPeriodForFOVIncoupling(Wavelength, 1.0, nGlass, new VectorD(Deg(60), Deg(30)), new VectorD(0, 0)));
        }

        [Fact]
        public void ConsistencyChecksNameWavelengthAndMedia()
        {
            KLayoutDiagramGenerator g = NewKLayout();
            LayoutDesign d = NewLayoutDesign();
            Assert.Empty(g.CheckConsistency());
            Assert.Empty(d.CheckConsistency());

            // 2 µm lies outside the data of air (0.23-1.69 µm) and of S-LAH79 (0.4-1 µm)
            g.Wavelength = d.Wavelength = 2e-6;
            foreach (var messages in new[] { g.CheckConsistency(), d.CheckConsistency() })
            {
                Assert.Equal(2, messages.Count);
                Assert.All(messages, m => Assert.True(m.IsError));
                Assert.Contains("allowed wavelength range", messages[0].Message);
                Assert.Contains("surrounding", messages[0].Message);
                Assert.Contains("light guide", messages[1].Message);
            }
            Assert.Null(g.GenerateKLayoutDiagram());

            // a light guide of lower index than its surrounding
            g.Wavelength = d.Wavelength = Wavelength;
            g.SurroundingMedium = d.SurroundingMedium = PublicResources.Medium_S_LAH79;
            g.LightGuideMedium = d.LightGuideMedium = PublicResources.Medium_StandardAir;
            foreach (var messages in new[] { g.CheckConsistency(), d.CheckConsistency() })
                Assert.Contains("has to be less than the refractive index of light guide", Assert.Single(messages).Message);
        }

        [Fact]
        public void ControlsCheckConsistencyWhenTheWavelengthChanges()
        {
            LayoutDesign d = NewLayoutDesign();
            var control = new ControlLayoutDesignCalculator(d);
            control.Wavelength = 2e-6;
            Assert.Equal(2, control.ErrorMessages.Count);
            control.Wavelength = Wavelength;
            Assert.Empty(control.ErrorMessages);
            // the control shows the calculator's values: the wavelength in its box, the light guide medium in its picker
            var box = (PhysicalUnitTextBox)control.Controls.Find("physicalBoxWavelength", true).Single();
            Assert.Equal(Wavelength, box.DoubleValue, 15);
            var picker = (VirtualLabAPI.UI.Catalogs.ControlSingleCatalogEntry)control.Controls.Find("controlLightGuideMedium", true).Single();
            Assert.Same(d.LightGuideMedium, picker.CatalogEntry);
        }
    }
}
