// Tests of the propagation, interface, grating, surface, setup and structure jobs of the programming library
// (VL_Propagations, VL_OpticalSetups, VL_Structures), run through the library's own calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using VirtualLab.Programming;
using VirtualLabAPI.Core.Coating;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.Functions;
using VirtualLabAPI.Core.GeometryDescription;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.Core.Materials;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.ParameterRuns;
using VirtualLabAPI.Core.RigorousAnalysis;
using VirtualLabAPI.Core.TransitionPointLayers;
using Xunit;

namespace VirtualLab.Tests
{
    /// <summary>An element with two parameters, for the parameter jobs.</summary>
    [Serializable]
    public class PropTestElement : LightPathElement
    {
        public double Distance { get; set; }
        public double TiltAngle { get; set; }
    }

    /// <summary>The tilted plane z = tan(α)·x.</summary>
    [Serializable]
    public class PropTiltedPlane : ProfileHeightInterface
    {
        public double Alpha;
        public override double ProfileHeight(VectorD p) => Math.Tan(Alpha) * p.X;
    }

    /// <summary>Transmission 1 for x ≥ 0, 0.5·i for x &lt; 0.</summary>
    public class PropHalfPlaneResponse : BoundaryResponseBase
    {
        /// <summary>
        /// x = 0 falls on the side with transmission 1.
        /// </summary>
        public override Complex GetLocalBoundaryResponse(VectorD position, double wavelength) => position.X >= 0 ? Complex.One : new Complex(0, 0.5);
    }

    /// <summary>
    /// Console.Out is process-wide. Tests in one xUnit collection never run in parallel, so one
    /// test's captured log cannot pick up another test's output.
    /// </summary>
    [Collection("Console")]
    public class PropagationTests
    {
        const double Lambda = 632.8e-9;
        static readonly HomogeneousMedium Air = new HomogeneousMedium(new StandardMaterial("Air", 1.0));
        static readonly HomogeneousMedium Glass = new HomogeneousMedium(new StandardMaterial("Glass", 1.5));

        static ComplexAmplitude Gauss(int nx, int ny, double dx, double w0, double kx = 0)
        {
            var f = new ComplexField(new Vector(nx, ny));
            for (int j = 0; j < ny; j++)
                for (int i = 0; i < nx; i++)
                {
                    // Index N/2 is x = 0, so with 128 points sample 64 is the centre. With ny = 1,
                    // y stays 0 and the field is a line through the centre.
                    double x = (i - nx / 2) * dx, y = ny > 1 ? (j - ny / 2) * dx : 0;
                    // Amplitude exp(−r²/w0²) gives the 1/e² intensity radius w0. The phase kx·x
                    // tilts the beam by asin(kx/k).
                    f[i, j] = Complex.Polar(Math.Exp(-(x * x + y * y) / (w0 * w0)), kx * x);
                }
            return new ComplexAmplitude(f, false) { SamplingDistance = new VectorD(dx, dx), Wavelength = Lambda, EmbeddingMedium = Air };
        }

        static void Near(double expected, double actual, double tolerance) => Assert.InRange(actual, expected - tolerance, expected + tolerance);

        static double[,] Intensity(ComplexAmplitude f)
        {
            ComplexField ex = f.FieldX, ey = f.FieldY;
            var I = new double[f.SamplingPoints.X, f.SamplingPoints.Y];
            for (int j = 0; j < f.SamplingPoints.Y; j++)
                for (int i = 0; i < f.SamplingPoints.X; i++)
                    I[i, j] = ex[i, j].Norm() + ey[i, j].Norm();
            return I;
        }

        static double Power(ComplexAmplitude f)
        {
            // A one-row field (Y = 1) is weighted by Δx only, giving power per unit length. Power
            // ratios therefore do not depend on the sampling.
            return Intensity(f).Cast<double>().Sum() * f.SamplingDistance.X * (f.SamplingPoints.Y > 1 ? f.SamplingDistance.Y : 1);
        }

        static double X(ComplexAmplitude f, int i)
        {
            // Sample i sits at (i − N/2)·Δx plus the field's lateral shift, read from the field by
            // reflection. Without the shift, centroids would be measured on the grid rather than
            // in the plane, and the moved-beam tests would fail.
            var shift = (VectorD)typeof(ComplexAmplitude).GetField("_shift", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
            return (i - f.SamplingPoints.X / 2) * f.SamplingDistance.X + shift.X;
        }

        /// <summary>Intensity centroid and 1/e² width 2·√⟨(x − x̄)²⟩ along x.</summary>
        static (double centre, double width) Moments(ComplexAmplitude f)
        {
            double s = 0, sx = 0, sxx = 0;
            double[,] In = Intensity(f);
            for (int j = 0; j < f.SamplingPoints.Y; j++)
                for (int i = 0; i < f.SamplingPoints.X; i++)
                {
                    double I = In[i, j], x = X(f, i);
                    s += I; sx += I * x; sxx += I * x * x;
                }
            double c = sx / s;
            // For the intensity exp(−2x²/w0²) the variance is w0²/4, so 2·√variance returns w0
            // itself. For example, w0 = 10 µm gives a width of 10 µm.
            return (c, 2 * Math.Sqrt(sxx / s - c * c));
        }

        /// <summary>Runs the action and returns what it wrote to the console (the host's messages tab).</summary>
        internal static string CaptureConsole(Action action)
        {
            TextWriter old = Console.Out;
            var w = new StringWriter();
            Console.SetOut(w);
            // Console.Out is restored in finally, so a throwing action cannot leave later tests
            // writing into this StringWriter.
            try { action(); }
            finally { Console.SetOut(old); }
            return w.ToString();
        }

        static OpticalStack BinaryGratingStack(double period, double height)
        {
            return new OpticalStack
            {
                Period = new VectorD(period, double.PositiveInfinity),
                Interfaces = { new InterfaceMedium(new BinaryGratingInterface(period, height, 0.5), Air, 0) }
            };
        }

        #region P11 free-space propagation

        [Fact]
        public void P11_SpwAndFresnelAgreeOnAGaussianAndKeepItsPower()
        {
            ComplexAmplitude g = Gauss(128, 128, 1e-6, 20e-6);
            ComplexAmplitude spw = VL_Propagations.SPWOperator(g, 1e-3);
            ComplexAmplitude fresnel = VL_Propagations.FresnelPropagationOperator(g, 1e-3);
            Assert.Equal(1, Power(spw) / Power(g), 6);
            Assert.Equal(1, Power(fresnel) / Power(g), 6);
            double diff = 0;
            for (int j = 0; j < 128; j++)
                for (int i = 0; i < 128; i++)
                    diff += (spw[i, j] - fresnel[i, j]).Norm();
            // The factor 1e-12 is Δx·Δy = 1 µm · 1 µm, which puts the summed squared difference in
            // the same units as Power.
            Assert.True(diff * 1e-12 / Power(g) < 1e-4);
            var set = new HarmonicFieldsSet(new[] { g, g });
            // The set holds g twice, and its second entry must equal the single-field result. Each
            // field is therefore propagated on its own.
            Assert.Equal(spw[60, 64], VL_Propagations.SPWOperator(set, 1e-3)[1][60, 64]);
            Assert.Equal(fresnel[60, 64], VL_Propagations.FresnelPropagationOperator(set, 1e-3)[1][60, 64]);
        }

        [Fact]
        public void P11_FarFieldHasTheExpectedWidth()
        {
            ComplexAmplitude g = Gauss(256, 1, 0.5e-6, 10e-6);
            ComplexAmplitude ff = VL_Propagations.FarFieldOperator(g, 0.1, paraxialMode: true);
            // The far-field pitch is λz/(N·Δx) = 6.328e-8 / 1.28e-4 ≈ 0.494 mm.
            Assert.Equal(Lambda * 0.1 / (256 * 0.5e-6), ff.SamplingDistance.X, 12);
            // The expected far-field width is λz/(π·w0) ≈ 2.01 mm, checked to within 0.01 mm.
            Near(Lambda * 0.1 / (Math.PI * 10e-6), Moments(ff).width, 0.01e-3);
            Assert.Equal(1, Power(ff) / Power(g), 4);
            var set = new HarmonicFieldsSet(new[] { g, g });
            Assert.Equal(ff[100, 0], VL_Propagations.FarFieldOperator(set, 0.1, paraxialMode: true)[1][100, 0]);
        }

        [Fact]
        public void P11_AutomaticOperatorSaysWhichOperatorItUses()
        {
            ComplexAmplitude g = Gauss(128, 1, 1e-6, 20e-6);
            ComplexAmplitude near = null;
            string log = CaptureConsole(() => near = VL_Propagations.AutomaticPropagationOperator(g, 1e-3, showLoggingInMessagesTab: true));
            Assert.Contains("SPW operator", log);
            ComplexAmplitude spw = VL_Propagations.SPWOperator(g, 1e-3);
            Assert.Equal(spw[64, 0].Re, near[64, 0].Re, 12);
            log = CaptureConsole(() => VL_Propagations.AutomaticPropagationOperator(g, 1e-3, useSPWOperator: false, showLoggingInMessagesTab: true));
            Assert.Contains("Fresnel operator", log);
            Assert.DoesNotContain("Automatic Selection Operator", CaptureConsole(() => VL_Propagations.AutomaticPropagationOperator(g, 1e-3)));
        }

        [Fact]
        public void P11_GeometricalOpticsMovesATiltedBeamAlongItsDirection()
        {
            double k = 2 * Math.PI / Lambda, kx = k * Math.Sin(5 * Math.PI / 180);
            ComplexAmplitude g = Gauss(256, 1, 0.5e-6, 20e-6, kx);
            ComplexAmplitude go = VL_Propagations.GeometricalOpticsOperator(g, 200e-6);
            // The centroid must move by z·tan 5° = 200 µm · 0.0875 ≈ 17.5 µm.
            Near(200e-6 * Math.Tan(5 * Math.PI / 180), Moments(go).centre, 0.3e-6);
            Assert.Equal(1, Power(go) / Power(g), 3);
            HarmonicFieldsSet set = VL_Propagations.GeometricalOpticsOperator(new HarmonicFieldsSet(new[] { g, g }), 200e-6);
            Assert.Equal(2, set.Count);
            Assert.Equal(Moments(go).centre, Moments(set[1]).centre, 9);
        }

        [Fact]
        public void P11_AnalyticLinearPhaseIsSampledWithWarning_NullFieldIsRefused()
        {
            double k = 2 * Math.PI / Lambda, kx = k * Math.Sin(3 * Math.PI / 180);
            ComplexAmplitude g = Gauss(512, 1, 0.5e-6, 20e-6);
            g.LinearPhaseFunction = new LinearFunction(kx, 0, 0);
            ComplexAmplitude r = null;
            string log = CaptureConsole(() => r = VL_Propagations.SPWOperator(g, 500e-6));
            Assert.Contains("The analytic linear phase has been multiplied on the sampled data.", log);
            // The analytic phase must act like a sampled one: the shift is z·kx/kz = z·tan 3° ≈
            // 26.2 µm.
            Near(500e-6 * kx / Math.Sqrt(k * k - kx * kx), Moments(r).centre, 0.2e-6);
            var e = Assert.Throws<ArgumentException>(() => VL_Propagations.SPWOperator((ComplexAmplitude)null, 1));
            Assert.Equal("No input field given to the SPW Operator.", e.Message);
            Assert.Contains("The analytic linear phase has been multiplied", CaptureConsole(() => VL_Propagations.AutomaticPropagationOperator(g, 500e-6)));
            e = Assert.Throws<ArgumentException>(() => VL_Propagations.AutomaticPropagationOperator((ComplexAmplitude)null, 1));
            Assert.Equal("No input field given to the Automatic Propagation Operator.", e.Message);
            Assert.Throws<ArgumentException>(() => VL_Propagations.AutomaticPropagationOperator((HarmonicFieldsSet)null, 1));
        }

        #endregion

        #region P12 rotation

        [Fact]
        public void P12_RotationToATiltedPlaneGivesTheTiltPhaseAndProjectedSampling()
        {
            double a = 20 * Math.PI / 180, k = 2 * Math.PI / Lambda;
            ComplexAmplitude g = Gauss(256, 1, 0.5e-6, 40e-6);
            var plane = new OrientedPlane(null, new Vector3D(Math.Sin(a), 0, Math.Cos(a)));
            ComplexAmplitude go = VL_Propagations.RotateFieldUsingGeometricalOpticsRotationOperator(g, plane, sampleLinearPhaseAfterRotation: false);
            ComplexAmplitude po = VL_Propagations.RotateFieldUsingPhysicalOpticsRotationOperator(g, plane);
            // The tilted plane spreads the samples: 0.5 µm / cos 20° ≈ 0.532 µm.
            Assert.Equal(0.5e-6 / Math.Cos(a), go.SamplingDistance.X, 12);
            Assert.Equal(0.5e-6 / Math.Cos(a), po.SamplingDistance.X, 12);
            // the geometrical-optics result carries the tilt phase analytically, the physical-optics one sampled
            Near(k * Math.Sin(a), Math.Abs(go.LinearPhaseFunction.A), 0.01 * k * Math.Sin(a));
            // The phase step between the centre samples gives the tilt. Here it is k·sin 20°·0.532
            // µm ≈ 1.81 rad, below π, so the arg does not wrap.
            double slope = (po[129, 0] * po[128, 0].Conjugate).Arg() / po.SamplingDistance.X;
            Near(k * Math.Sin(a), Math.Abs(slope), 0.01 * k * Math.Sin(a));
            Assert.Equal(2, VL_Propagations.RotateFieldUsingPhysicalOpticsRotationOperator(new HarmonicFieldsSet(new[] { g, g }), plane).Count);
            Assert.Equal(2, VL_Propagations.RotateFieldUsingGeometricalOpticsRotationOperator(new HarmonicFieldsSet(new[] { g, g }), plane).Count);
        }

        #endregion

        #region P13 plane interface

        [Fact]
        public void P13_PlaneInterfaceAppliesFresnelTransmissionAndReflection()
        {
            ComplexAmplitude g = Gauss(128, 1, 1e-6, 30e-6);
            ComplexAmplitude t = VL_Propagations.RigorousPlaneInterfaceOperator(g, new PlaneInterface(), Glass, true);
            ComplexAmplitude r = VL_Propagations.RigorousPlaneInterfaceOperator(g, new PlaneInterface(), Glass, false);
            // At normal incidence t = 2/(1 + 1.5) = 0.8 and |r| = 0.5/2.5 = 0.2.
            Assert.Equal(0.8, t.FieldX[64, 0].Abs() / g[64, 0].Abs(), 3);
            Assert.Equal(0.2, r.FieldX[64, 0].Abs() / g[64, 0].Abs(), 3);
            Assert.Same(Glass, t.EmbeddingMedium);
            Assert.Same(Air, r.EmbeddingMedium);
            // a quarter-wave film of index √1.5 removes the reflection
            var coating = new StandardCoating { Layers = { new CoatingLayer(new HomogeneousMedium(new StandardMaterial("MgF", Math.Sqrt(1.5))), Lambda / (4 * Math.Sqrt(1.5))) } };
            ComplexAmplitude ar = VL_Propagations.RigorousPlaneInterfaceOperator(g, coating, CoatingOrientation.Front, Glass, false);
            Assert.True(ar.FieldX[64, 0].Abs() < 1e-3);
            var coated = new PlaneInterface { Coating = coating };
            // With no reflection, energy 1.5·|t|² = 1 gives |t| = 1/√1.5.
            Assert.Equal(1.0 / Math.Sqrt(1.5), VL_Propagations.RigorousPlaneInterfaceOperator(g, coated, Glass, true).FieldX[64, 0].Abs(), 3);
            var set = new HarmonicFieldsSet(new[] { g, g });
            Assert.Equal(2, VL_Propagations.RigorousPlaneInterfaceOperator(set, new PlaneInterface(), Glass, true).Count);
            Assert.Equal(2, VL_Propagations.RigorousPlaneInterfaceOperator(set, coating, CoatingOrientation.Back, Glass, true).Count);
        }

        [Fact]
        public void P13_NonPlaneInterfaceIsRefused()
        {
            ComplexAmplitude g = Gauss(64, 1, 1e-6, 10e-6);
            var e = Assert.Throws<ArgumentException>(() => VL_Propagations.RigorousPlaneInterfaceOperator(g, new BinaryGratingInterface(2e-6, 1e-6, 0.5), Glass, true));
            Assert.Equal("The interface has to be plane.", e.Message);
            // A null interface counts as not plane, even on an empty set.
            e = Assert.Throws<ArgumentException>(() => VL_Propagations.RigorousPlaneInterfaceOperator(new HarmonicFieldsSet(), null, Glass, true));
            Assert.Equal("The interface has to be plane.", e.Message);
        }

        #endregion

        #region P14 gratings

        [Fact]
        public void P14_BinaryGratingOrdersLieWhereTheGratingEquationPutsThem()
        {
            TransitionPointLayers2D tpl = VL_Structures.GenerateTransitionPointLayers2DFromStack(BinaryGratingStack(2e-6, Lambda), Glass, Air, Lambda);
            VL_Propagations.FourierModalMethod(tpl, Glass, Air, new Vector3D(0, 0, 1), new VectorC(Complex.One, Complex.Zero), Lambda, -3, 3,
                                               out RigorousSimulationResult1D t, out RigorousSimulationResult1D r);
            foreach (int m in new[] { -3, -1, 1, 3 })
                Assert.Equal(m * Lambda / 2e-6, t.Orders.Single(o => o.OrderNumber.X == m).Direction.X, 9);
            // The reflected order lies in glass: λ/(P·1.5) ≈ 0.211.
            Assert.Equal(1 * Lambda / (2e-6 * 1.5), r.Orders.Single(o => o.OrderNumber.X == 1).Direction.X, 9);
            Assert.True(r.Orders.Single(o => o.OrderNumber.X == 1).Direction.Z < 0);
            Assert.True(t.Orders.Concat(r.Orders).Sum(o => o.Efficiency) <= 1 + 1e-9);
#pragma warning disable CS0618
            // This older overload returns one combined result. Orders −1…1 give three transmitted
            // orders.
            RigorousSimulationResultsForPlaneWaveInput old = VL_Propagations.FourierModalMethod(tpl, Glass, Air, new Vector3D(0, 0, 1),
                new VectorC(Complex.One, Complex.Zero), Lambda, -1, 1);
#pragma warning restore CS0618
            Assert.Equal(3, old.TransmissionResult.Orders.Count);
        }

        [Fact]
        public void P14_OrderCountDependsOnTheMinimumOrder()
        {
            TransitionPointLayers2D tpl = VL_Structures.GenerateTransitionPointLayers2DFromStack(BinaryGratingStack(2e-6, Lambda), Glass, Air, Lambda);
            // The range −3…−1 is asymmetric, and the lowest order must still appear.
            VL_Propagations.FourierModalMethod(tpl, Glass, Air, new Vector3D(0, 0, 1), new VectorC(Complex.One, Complex.Zero), Lambda, -3, -1,
                                               out RigorousSimulationResult1D t, out RigorousSimulationResult1D r);
            Assert.Contains(t.Orders, o => o.OrderNumber.X == -3);
            TransitionPointLayers3D tpl3 = VL_Structures.GenerateTransitionPointLayers3DFromStack(BinaryGratingStack(2e-6, Lambda), Glass, Air, Lambda);
            VL_Propagations.FourierModalMethod(tpl3, Glass, Air, new Vector3D(0, 0, 1), new VectorC(Complex.One, Complex.Zero), Lambda,
                                               new Vector(-2, 0), new Vector(-1, 0), out RigorousSimulationResult2D t2, out RigorousSimulationResult2D r2);
            Assert.Contains(t2.Orders, o => o.OrderNumber.X == -2);
            Assert.Equal(-2 * Lambda / 2e-6, t2.Orders.Single(o => o.OrderNumber == new Vector(-2, 0)).Direction.X, 9);
        }

        [Fact]
        public void P14_ParabasalIncidenceAndRayleighExpansionRebuildTheField()
        {
            TransitionPointLayers2D tpl = VL_Structures.GenerateTransitionPointLayers2DFromStack(BinaryGratingStack(2e-6, Lambda), Glass, Air, Lambda);
            ComplexAmplitude g = Gauss(512, 1, 0.25e-6, 30e-6);
            g.EmbeddingMedium = Glass;
#pragma warning disable CS0618
            VL_Propagations.FourierModalMethod_ParabasalIncidence(tpl, Glass, Air, g, -3, 3, -1, 1, out ComplexAmplitude t, out ComplexAmplitude r);
            Assert.Same(Air, t.EmbeddingMedium);
            // power of the ±1 orders: η·n1/(n2·cos θ1) of the incident Σ|E|²
            double cos1 = Math.Sqrt(1 - Math.Pow(Lambda / 2e-6, 2)), eta = 4 / (Math.PI * Math.PI) * 0.96;
            Near(2 * eta * 1.5 / cos1, Power(t) / Power(g), 0.03);
            // in air the same sampling is finer than λ/2: the plane waves that cannot propagate carry nothing (no Fresnel loss air to air)
            g.EmbeddingMedium = Air;
            VL_Propagations.FourierModalMethod_ParabasalIncidence(tpl, Air, Air, g, -3, 3, -1, 1, out t, out r);
#pragma warning restore CS0618
            // Without the factor 1.5 the expected ratio is 2·(4/π²)/cos1 ≈ 0.854.
            Near(2 * eta / 0.96 / cos1, Power(t) / Power(g), 0.03);

            VL_Propagations.FourierModalMethod(tpl, Glass, Air, new Vector3D(0, 0, 1), new VectorC(Complex.One, Complex.Zero), Lambda, -1, 1,
                                               out RigorousSimulationResult1D pw, out RigorousSimulationResult1D pr);
            ComplexAmplitude near = VL_Propagations.RayleighExpansionPropagation(pw, 1, 2);
            // The propagated window spans two periods, so half the points make one period.
            int perPeriod = near.SamplingPoints.X / 2;
            for (int i = 0; i < perPeriod; i++)
                Assert.Equal(near.FieldX[i, 0].Re, near.FieldX[i + perPeriod, 0].Re, 9);
            // ±1 orders of equal amplitude: intensity fringes of period P/2
            Assert.Equal(Intensity(near)[0, 0], Intensity(near)[perPeriod / 2, 0], 9);
        }

        #endregion

        #region P15 ray and surface tools

        [Fact]
        public void P15_RayMeetsTheSurfaceRefractsBySnellsLawAndDiffractsByTheGratingEquation()
        {
            // The ray travels 1 mm along z and so 0.1 mm along x. The direction need not be unit
            // length.
            Assert.True(VL_Propagations.FindIntersection(new PlaneInterface(), new Vector3D(0, 0, -1e-3), new Vector3D(0.1, 0, 1), out Vector3D hit));
            Assert.Equal(1e-4, hit.X, 12);
            Assert.Equal(0, hit.Z, 12);
            Vector3D d30 = new Vector3D(Math.Sin(Math.PI / 6), 0, Math.Cos(Math.PI / 6));
            Vector3D t = VL_Propagations.CalculateRefractedDirection(d30, new PlaneInterface(), new VectorD(0, 0), 1.0, 1.5, out bool tir);
            Assert.False(tir);
            // Snell: sin θ2 = 0.5 / 1.5 ≈ 0.333.
            Assert.Equal(0.5 / 1.5, t.X, 12);
            Vector3D d45 = new Vector3D(Math.Sqrt(0.5), 0, Math.Sqrt(0.5));
            // 1.5·sin 45° ≈ 1.06 > 1 gives total internal reflection.
            VL_Propagations.CalculateRefractedDirection(d45, new PlaneInterface(), new VectorD(0, 0), 1.5, 1.0, out tir);
            Assert.True(tir);
            // The input is three times unit length, and the result is checked as a unit vector.
            Vector3D refl = VL_Propagations.CalculateReflectedDirection(d30 * 3, new PlaneInterface(), new VectorD(0, 0));
            Assert.Equal(0.5, refl.X, 12);
            Assert.Equal(-Math.Cos(Math.PI / 6), refl.Z, 12);
            Vector3D r1 = VL_Propagations.CalculateDiffractedDirectionReflection(d30, 1.0, 1, 2e-6, Lambda);
            // sin θ = 0.5 + λ/P ≈ 0.816, and the reflected order runs back along −z.
            Assert.Equal(0.5 + Lambda / 2e-6, r1.X, 12);
            Assert.True(r1.Z < 0);
            Vector3D t1 = VL_Propagations.CalculateDiffractedDirectionTransmission(d30, 1.0, 1.5, -1, 2e-6, Lambda);
            // For order −1 into n = 1.5: (0.5 − 0.316)/1.5 ≈ 0.122.
            Assert.Equal((0.5 - Lambda / 2e-6) / 1.5, t1.X, 12);
        }

        [Fact]
        public void P15_FresnelMatricesConserveEnergy()
        {
            // The refraction angle from 30° in air has sine 1/3 and cosine ≈ 0.943.
            double c1 = Math.Cos(Math.PI / 6), s2 = 0.5 / 1.5, c2 = Math.Sqrt(1 - s2 * s2);
            Vector3D d30 = new Vector3D(0.5, 0, c1);
            Matrix2x2C T = VL_Propagations.CalculateFresnelCoefficientsTransmission(d30, new PlaneInterface(), new VectorD(0, 0), Air, Glass, Lambda);
            Matrix2x2C R = VL_Propagations.CalculateFresnelCoefficientsReflection(d30, new PlaneInterface(), new VectorD(0, 0), Air, Glass, Lambda);
            // s: Ey; p: Ex (transverse part of the p field)
            Assert.Equal(1, T.MEntry22.Norm() * 1.5 * c2 / c1 + R.MEntry22.Norm(), 12);
            // Ex carries the cosine of each side's angle, so T11 = t_p·c2/c1. The factor 1.5·c1/c2
            // turns |T11|² back into the transmitted p energy 1.5·(c2/c1)·|t_p|².
            Assert.Equal(1, T.MEntry11.Norm() * (1.5 / c2) / (1 / c1) + R.MEntry11.Norm(), 12);
            // At in-plane incidence s and p do not couple.
            Assert.True(T.MEntry12.Norm() < 1e-20);
        }

        [Fact]
        public void P15_FresnelMatricesOfATiltedSurfaceAreRotatedWithTheRightWaves()
        {
            // surface z = tan(20°)·x hit along z: local angle of incidence 20°
            double a = 20 * Math.PI / 180, s2 = Math.Sin(a) / 1.5, c1 = Math.Cos(a), c2 = Math.Sqrt(1 - s2 * s2);
            // These are the p coefficients from air into n = 1.5 at 20°: r_p ≈ 0.183 and t_p ≈
            // 0.789.
            double rp = (1.5 * c1 - c2) / (1.5 * c1 + c2), tp = 2 * c1 / (1.5 * c1 + c2);
            var surface = new PropTiltedPlane { Alpha = a };
            var (T, R) = VL_Propagations.CalculateAllFresnelCoefficients(new Vector3D(0, 0, 1), surface, new VectorD(0, 0), Air, Glass, Lambda);
            // the reflected p field is normal to the reflected direction (sin 2α, 0, −cos 2α): its x part is |r_p|·cos 2α
            Assert.Equal(Math.Abs(rp) * Math.Cos(2 * a), R.MEntry11.Abs(), 9);
            Vector3D dt = VL_Propagations.CalculateRefractedDirection(new Vector3D(0, 0, 1), surface, new VectorD(0, 0), 1, 1.5, out bool tir);
            // The transmitted p field's x part is t_p times the cosine of the refracted angle,
            // which is |dt.Z|.
            Assert.Equal(tp * Math.Abs(dt.Z), T.MEntry11.Abs(), 9);
        }

        #endregion

        #region P18 optical setups and parameter runs

        static Lightpath Setup(string secondTitle = "Grating")
        {
            var lp = new Lightpath();
            lp.AddLightPathElement(new PropTestElement { DisplayTitleExtended = "Lens", Distance = 1e-3, TiltAngle = 0.1 }, new System.Drawing.PointF());
            lp.AddLightPathElement(new PropTestElement { DisplayTitleExtended = secondTitle, Distance = 2e-3 }, new System.Drawing.PointF());
            return lp;
        }

        [Fact]
        public void P18_ParametersAreListedAndSetByName()
        {
            Lightpath lp = Setup();
            // The search is by part of "Title | Parameter", so "DISTANCE" matches both elements.
            List<PhysicalValue> all = lp.GetParameterValues("DISTANCE");
            Assert.Equal(2, all.Count);
            PhysicalValue lens = Assert.Single(lp.GetParameterValues("LENS DISTANCE"));
            Assert.Equal("Lens | Distance", lens.Comment);
            Assert.Equal(PhysicalProperty.Length, lens.PhysicalProperty);
            // Lower case finds the same entry, so matching ignores case.
            Assert.Equal(lens.Comment, Assert.Single(lp.GetParameterValues("lens distance")).Comment);
            lens.Value = 5e-3;
            lp.SetParameterValue(lens);
            Assert.Equal(5e-3, lp.GetParameterValues("LENS DISTANCE")[0].Value);
            // Setting the lens value leaves the grating's distance at 2 mm.
            Assert.Equal(2e-3, lp.GetParameterValues("GRATING")[0].Value);
            var e = Assert.Throws<ArgumentException>(() => lp.SetParameterValue(new PhysicalValue(1, PhysicalProperty.Length, "Lens | Nothing")));
            Assert.Equal("Comment of given value matches no parameter of the Optical Setup.", e.Message);
            // With both elements titled "Lens", "Lens | Distance" matches twice.
            e = Assert.Throws<ArgumentException>(() => Setup("Lens").SetParameterValue(lens));
            Assert.Equal("Comment of given value matches more than one parameter of the Optical Setup.", e.Message);
        }

        /// <summary>A run of three parameter sets (lens distance 1, 2, 3 mm) with a power and a field detector.</summary>
        static ParameterRun Run()
        {
            var m = new ParameterRunResultMatrix(3);
            for (int s = 0; s < 3; s++)
            {
                double d = (s + 1) * 1e-3;
                m.SetResult("Varied Parameters", s, new ParameterRunResult(new DetectorResultObject(new List<PhysicalValue> { new PhysicalValue(d, PhysicalProperty.Length, "Lens | Distance") }, "Varied Parameters")));
                m.SetResult("Power Detector", s, new ParameterRunResult(new DetectorResultObject(new List<PhysicalValue> { new PhysicalValue(2 * d, PhysicalProperty.Length, "Power"),
                                                                                       new PhysicalValue(0.5, PhysicalProperty.Efficiency, "Efficiency") }, "Power Detector")));
                // The widths are 10, 20 and 30 µm; the last set is checked below with 3e-5.
                m.SetResult("Field Detector", s, new ParameterRunResult(new DetectorResultObject(Gauss(16, 1, 1e-6, d * 1e-2), "Fields", "Field Detector")));
            }
            return new ParameterRun { ResultMatrix = m };
        }

        [Fact]
        public void P18_ParameterRunResultsAreFoundByPartialNames()
        {
            ParameterRun run = Run();
            Assert.Equal(new[] { "Varied Parameters || Lens | Distance", "Power Detector || Power", "Power Detector || Efficiency", "Field Detector" }, run.GetAllResultNames());
            List<PhysicalValueBase> power = run.GetPhysicalValueResults("power", "pow");
            Assert.Equal(new[] { 2e-3, 4e-3, 6e-3 }, power.Select(p => ((PhysicalValue)p).Value));
            // "Varied Parameters" is skipped on the first pass and found by the retry
            Assert.Equal(new[] { 1e-3, 2e-3, 3e-3 }, run.GetPhysicalValueResults("VARIED", "lens").Select(p => ((PhysicalValue)p).Value));
            var e = Assert.Throws<ArgumentException>(() => run.GetPhysicalValueResults("Camera", ""));
            Assert.Equal("Detector matching “*CAMERA**” could not be found.", e.Message);
            e = Assert.Throws<ArgumentException>(() => run.GetPhysicalValueResults("Field", ""));
            // The field detector holds documents, not physical values.
            Assert.Equal("Given detector does not yield physical values.", e.Message);
            List<ComplexAmplitude> fields = run.GetDocumentResults<ComplexAmplitude>(out bool nulls, "field");
            Assert.False(nulls);
            Assert.Equal(3, fields.Count);
            Assert.Equal(fields[2][8, 0].Re, Gauss(16, 1, 1e-6, 3e-5)[8, 0].Re, 12);
            // the first of two parameter sets failed and gave no result
            var failed = new ParameterRunResultMatrix(2);
            // Only set 1 gets a result. The list keeps its positions and reports a null for set 0.
            failed.SetResult("Power Detector", 1, new ParameterRunResult(new DetectorResultObject(new List<PhysicalValue> { new PhysicalValue(1e-3, PhysicalProperty.Length, "Power") }, "Power Detector")));
            power = new ParameterRun { ResultMatrix = failed }.GetPhysicalValueResults("power", "pow");
            Assert.Null(power[0]);
            Assert.Equal(1e-3, ((PhysicalValue)power[1]).Value);
        }

        [Fact]
        public void P18_DocumentsOfAnotherTypeAreReportedAsNullEntries_EmptyRunIsRefused()
        {
            // The detector holds ComplexAmplitude, so each requested HarmonicFieldsSet comes back
            // null and the flag is raised.
            List<HarmonicFieldsSet> sets = Run().GetDocumentResults<HarmonicFieldsSet>(out bool nulls, "Field");
            Assert.All(sets, Assert.Null);
            Assert.True(nulls);
            var empty = new ParameterRun();
            Assert.Equal("Parameter Run contains no results.", Assert.Throws<ArgumentException>(() => empty.GetAllResultNames()).Message);
            Assert.Equal("Parameter Run contains no results.", Assert.Throws<ArgumentException>(() => empty.GetPhysicalValueResults("a", "b")).Message);
            Assert.Equal("Parameter Run contains no results.", Assert.Throws<ArgumentException>(() => empty.GetDocumentResults<ComplexAmplitude>(out nulls, "a")).Message);
        }

        #endregion

        #region P19 structures

        [Fact]
        public void P19_StackBecomesTransitionPointLayers()
        {
            OpticalStack stack = BinaryGratingStack(2e-6, 0.4e-6);
            // The next interface starts 1 µm after the first, and the 0.4 µm ridge lies inside
            // that distance. This leaves a 0.6 µm layer.
            stack.Interfaces[0].Distance = 1e-6;
            stack.Interfaces.Add(new InterfaceMedium(new PlaneInterface(), Glass, 0));
            TransitionPointLayers2D tpl = VL_Structures.GenerateTransitionPointLayers2DFromStack(stack, Glass, Air, Lambda);
            Assert.Equal(2, tpl.Layers.Count);
            Assert.Equal(0.4e-6, tpl.Layers[0].Thickness, 15);
            Assert.Equal(0.6e-6, tpl.Layers[1].Thickness, 15);
            // grating layer: glass ridge in the middle half of the period, air grooves
            Assert.Equal(new[] { Air, Glass, Air }, tpl.Layers[0].Media);
            Assert.Equal(new[] { Air }, tpl.Layers[1].Media);
            // Reversed order puts the 0.6 µm layer first.
            TransitionPointLayers2D reversed = VL_Structures.GenerateTransitionPointLayers2DFromStack(stack, Glass, Air, Lambda, reverseLayers: true);
            Assert.Equal(0.6e-6, reversed.Layers[0].Thickness, 15);
            TransitionPointLayers3D tpl3 = VL_Structures.GenerateTransitionPointLayers3DFromStack(stack, Glass, Air, Lambda);
            Assert.Equal(2, tpl3.Layers.Count);
            Assert.Equal(0.4e-6, tpl3.Layers[0].Thickness, 15);
            // Transition points are cumulative, 0 → 0.4 → 1.0 µm. They are rounded because the sum
            // is floating point.
            Assert.Equal(new[] { 0, 0.4e-6, 1e-6 }, tpl3.SpecifiedTransitionPointLayers.Select(z => Math.Round(z, 12)));
        }

        [Fact]
        public void P19_BoundaryResponseIsAppliedOnTheNewSampling()
        {
            ComplexAmplitude g = Gauss(32, 32, 1e-6, 8e-6);
            ComplexAmplitude r = VL_Structures.ApplyBoundaryResponse(g, new PropHalfPlaneResponse(), new VectorD(0.5e-6, 0.5e-6));
            // The extent is kept: 32 × 1 µm = 64 × 0.5 µm.
            Assert.Equal(new Vector(64, 64), r.SamplingPoints);
            Assert.Equal(0.5e-6, r.SamplingDistance.X, 15);
            Assert.Equal(g[20, 16].Re, r[40, 32].Re, 12);          // x = 4 µm: response 1
            // The Gaussian is real, so 0.5·i·g puts 0.5·g into the imaginary part.
            Assert.Equal(0.5 * g[12, 16].Re, r[24, 32].Im, 12);    // x = −4 µm: response 0.5·i
            Assert.Equal(2, VL_Structures.ApplyBoundaryResponse(new HarmonicFieldsSet(new[] { g, g }), new PropHalfPlaneResponse(), new VectorD(1e-6, 1e-6)).Count);
            Assert.Equal("No boundary response given.", Assert.Throws<ArgumentException>(() => VL_Structures.ApplyBoundaryResponse(g, null, new VectorD(1e-6, 1e-6))).Message);
        }

        #endregion
    }
}
