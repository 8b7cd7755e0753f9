// Stand-in for the host API's detectors and evaluations of fields (VirtualLabAPI.Core.LightPath): standard merit
// functions of diffractive optics, beam parameters (second moments), fibre coupling (overlap integral), Zernike and
// Seidel aberrations (least-squares fit of the unwrapped phase), power, and the detector result object.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;

namespace VirtualLabAPI.Core.LightPath
{
    /// <summary>Kind of signal the merit functions compare: amplitudes (phase is free) or conventional (intensity) signals.</summary>
    public enum SignalType { Amplitude, Conventional }

    /// <summary>The standard merit functions; the value is the position in the selection flags.</summary>
    public enum StandardMeritFunction
    {
        [Description("Window Efficiency")] WindowEfficiency,
        [Description("Conversion Efficiency")] ConversionEfficiency,
        [Description("Uniformity Error")] UniformityError,
        [Description("Signal-to-Noise Ratio")] SignalNoiseRatio,
        [Description("Maximum Relative Intensity of Stray Light")] StrayLight,
    }

    /// <summary>Where the evaluation region comes from.</summary>
    public enum EvaluationRegionModeEnum { Auto_DerivedFromInputField, FromField, Arbitrary }

    /// <summary>The beam parameters; the value is the position in the selection flags.</summary>
    public enum BeamParametersSelection { CentroidX, DivergenceX = 4 }

    public enum AberrationsType { Seidel, ZernikeFringe }

    public enum WavefrontReferenceType { GeometricalRef, SphericalPhase }

    /// <summary>The result of a detector: a list of physical values, or a document.</summary>
    [Serializable]
    public class DetectorResultObject
    {
        public DetectorResultObject(IDocument document, string group, string description)
        {
            Data = document; Group = group; Description = description;
        }

        public DetectorResultObject(List<PhysicalValue> values, string description) { Data = values; Description = description; }

        public DetectorResultObject(List<PhysicalValueBase> values, string description) { Data = values; Description = description; }

        public object Data { get; set; }

        internal string Description { get; set; }

        internal string Group { get; set; }
    }

    /// <summary>Evaluation helpers shared by the detectors.</summary>
    internal static class Eval
    {
        internal static double Area(ComplexAmplitude f) { return f.SamplingDistance.X * (f.SamplingPoints.Y > 1 ? f.SamplingDistance.Y : 1); }

        /// <summary>|Ex|² + |Ey|² at every sample.</summary>
        internal static double[] Intensity(ComplexAmplitude f)
        {
            double[] I = new double[f.SamplingPoints.X * f.SamplingPoints.Y];
            for (int i = 0; i < I.Length; i++) I[i] = f.IntensityAt(i);
            return I;
        }

        internal static ComplexAmplitude Spatial(ComplexAmplitude f)
        {
            if (f.IsSpatial) return f;
            ComplexAmplitude c = new ComplexAmplitude(f);
            Transformations.InverseFourier_Physical(c);
            return c;
        }
    }

    /// <summary>
    /// Merit functions of a field against a signal (reference) field in a signal region: window and conversion
    /// efficiency, uniformity error, signal-to-noise ratio and stray light, of the Ex (or Ey) component.
    /// </summary>
    public class StandardMeritFunctionsEvaluation
    {
        public SpreadSheetObjectUsedIn UsedIn { get; set; }
        public bool[] MeritFunctionSelection { get; } = new bool[5];
        public ComplexAmplitude SignalField { get; set; }
        public EvaluationRegionModeEnum EvaluationRegionMode { get; set; }
        public IRegion1D2D SignalRegion { get; set; }
        public bool EffRelatedToInputField { get; set; }
        public ComplexAmplitude InputField { get; set; }
        public bool AllowScaleFreedom { get; set; } = true;
        public SignalType SignalType { get; set; }
        public bool EvaluateEy { get; set; }
        public DetectorResultObject Result { get; private set; }

        /// <summary>Evaluates the selected merit functions of the field; the result holds one value per selected function.</summary>
        public void Apply(ComplexAmplitude field)
        {
            if (SignalField == null) throw new ArgumentException("No signal field given to the merit function evaluation.");
            IRegion1D2D region = SignalRegion ?? ComplexAmplitudeOperations.EvaluationRegionFromField(SignalField);
            Vector n = field.SamplingPoints;
            ComplexField component = EvaluateEy ? field.FieldY : field.FieldX, signal = EvaluateEy ? SignalField.FieldY : SignalField.FieldX;
            double[] I = component._v.Select(v => v.Norm()).ToArray();
            double total = I.Sum() * Eval.Area(field);
            double norm = EffRelatedToInputField && InputField != null ? InputField.Power() : total;
            // samples in the region: field intensity u and signal intensity s (signal interpolated at the sample)
            var u = new List<double>(); var s = new List<double>();
            double maxOutside = 0, maxInside = 0;
            for (int y = 0; y < n.Y; y++)
                for (int x = 0; x < n.X; x++)
                {
                    double px = field.X(x), py = field.Y(y), Iu = I[x + y * n.X];
                    if (region.IsInside(px, py))
                    {
                        u.Add(Iu);
                        s.Add(ComplexAmplitudeInterpolation.ValueAt(SignalField, signal, px, py).Norm());
                        maxInside = Math.Max(maxInside, Iu);
                    }
                    else maxOutside = Math.Max(maxOutside, Iu);
                }
            double area = Eval.Area(field);
            double windowPower = u.Sum() * area;
            double overlap = 0, signalPower = 0;
            for (int i = 0; i < u.Count; i++) { overlap += Math.Sqrt(u[i] * s[i]); signalPower += s[i]; }
            // power of the field part that has the signal's shape (best scale)
            double matched = signalPower > 0 ? overlap * overlap / signalPower * area : 0;
            double beta = signalPower > 0 ? overlap / signalPower : 0;   // amplitude scale of the best-fitting signal
            if (!AllowScaleFreedom) beta = 1;
            double noise = 0;
            for (int i = 0; i < u.Count; i++) { double e = Math.Sqrt(u[i]) - beta * Math.Sqrt(s[i]); noise += e * e; }
            double maxSignal = s.Count > 0 ? s.Max() : 0;
            double min = double.MaxValue, max = double.MinValue;
            for (int i = 0; i < u.Count; i++)
            {
                if (s[i] == 0 || s[i] < 0.01 * maxSignal) continue;
                double q = u[i] / s[i];
                min = Math.Min(min, q); max = Math.Max(max, q);
            }
            var values = new List<PhysicalValue>();
            for (int m = 0; m < MeritFunctionSelection.Length; m++)
            {
                if (!MeritFunctionSelection[m]) continue;
                StandardMeritFunction f = (StandardMeritFunction)m;
                double v;
                switch (f)
                {
                    case StandardMeritFunction.WindowEfficiency: v = windowPower / norm; break;
                    case StandardMeritFunction.ConversionEfficiency: v = matched / norm; break;
                    case StandardMeritFunction.UniformityError: v = max < min ? double.NaN : (max + min > 0 ? (max - min) / (max + min) : 0); break;
                    case StandardMeritFunction.SignalNoiseRatio: v = noise > 0 ? beta * beta * signalPower / noise : double.PositiveInfinity; break;
                    default: v = maxInside > 0 ? maxOutside / maxInside : double.NaN; break;
                }
                PhysicalProperty p = f == StandardMeritFunction.WindowEfficiency || f == StandardMeritFunction.ConversionEfficiency
                    ? PhysicalProperty.Efficiency : PhysicalProperty.RelativeQuantity;
                values.Add(new PhysicalValue(v, p, EnumDescriptionOf(f)));
            }
            Result = new DetectorResultObject(values, "Standard Merit Functions");
        }

        static string EnumDescriptionOf(StandardMeritFunction f)
        {
            var a = (DescriptionAttribute)Attribute.GetCustomAttribute(typeof(StandardMeritFunction).GetField(f.ToString()), typeof(DescriptionAttribute));
            return a.Description;
        }
    }

    /// <summary>Beam parameters from the second moments of |E|² in the spatial and the spectral domain.</summary>
    public class BeamParametersEvaluation
    {
        public SpreadSheetObjectUsedIn UsedIn { get; set; }
        public bool EvaluateEy { get; set; }
        public bool ShiftInCentroid { get; set; } = true;
        public bool RotateInPrincipalAxis { get; set; }
        public bool InterpolateSphericalPhase { get; set; }
        public double ClippingThreshold { get; set; } = 1e-5;
        public bool[] BeamParametersSelected { get; } = new bool[6];
        public DetectorResultObject Result { get; private set; }

        public void Apply(ComplexAmplitude field)
        {
            ComplexAmplitude spatial = Eval.Spatial(field);
            ComplexAmplitude component = new ComplexAmplitude(EvaluateEy ? spatial.FieldY : spatial.FieldX, false)
            {
                SamplingDistance = spatial.SamplingDistance, Wavelength = spatial.Wavelength, EmbeddingMedium = spatial.EmbeddingMedium,
                LinearPhaseFunction = spatial.LinearPhaseFunction
            };
            component._shift = spatial._shift;
            double[] m = moments(component, ShiftInCentroid);
            ComplexAmplitude spectrum = new ComplexAmplitude(component);
            Transformations.Fourier_Physical(spectrum);
            double[] k = moments(spectrum, true);
            double[] w = widths(m), v = widths(k);
            double nOverLambda = component.RefractiveIndex / component.Wavelength;
            double[] all =
            {
                m[0], m[1], 4 * w[0], 4 * w[1],
                Math.Asin(Math.Min(1, 2 * v[0] / nOverLambda)), Math.Asin(Math.Min(1, 2 * v[1] / nOverLambda))
            };
            string[] names = { "Centroid X", "Centroid Y", "Beam Diameter X (Second Moment)", "Beam Diameter Y (Second Moment)",
                "Half-Angle Divergence X", "Half-Angle Divergence Y" };
            var values = new List<PhysicalValue>();
            for (int i = 0; i < all.Length; i++)
                if (BeamParametersSelected[i])
                    values.Add(new PhysicalValue(all[i], i < 4 ? PhysicalProperty.Length : PhysicalProperty.Angle, names[i]));
            Result = new DetectorResultObject(values, "Beam Parameters");
        }

        /// <summary>Second-moment standard deviations along x and y (or the principal axes).</summary>
        double[] widths(double[] m)
        {
            double sxx = m[2], syy = m[3], sxy = m[4];
            if (!RotateInPrincipalAxis) return new[] { Math.Sqrt(sxx), Math.Sqrt(syy) };
            double mean = (sxx + syy) / 2, d = Math.Sqrt((sxx - syy) * (sxx - syy) / 4 + sxy * sxy);
            return new[] { Math.Sqrt(mean + d), Math.Sqrt(Math.Max(0, mean - d)) };
        }

        /// <summary>Centroid (x, y) and central (or origin-based) second moments xx, yy, xy of the clipped intensity.</summary>
        double[] moments(ComplexAmplitude f, bool aboutCentroid)
        {
            double[] I = Eval.Intensity(f);
            double max = I.Max();
            Vector n = f.SamplingPoints;
            double s = 0, sx = 0, sy = 0;
            for (int y = 0; y < n.Y; y++)
                for (int x = 0; x < n.X; x++)
                {
                    double w = I[x + y * n.X];
                    if (w < ClippingThreshold * max) { I[x + y * n.X] = 0; continue; }
                    s += w; sx += w * f.X(x); sy += w * f.Y(y);
                }
            double cx = sx / s, cy = n.Y > 1 ? sy / s : 0;
            double ox = aboutCentroid ? cx : 0, oy = aboutCentroid ? cy : 0;
            double xx = 0, yy = 0, xy = 0;
            for (int y = 0; y < n.Y; y++)
                for (int x = 0; x < n.X; x++)
                {
                    double w = I[x + y * n.X], dx = f.X(x) - ox, dy = n.Y > 1 ? f.Y(y) - oy : 0;
                    xx += w * dx * dx; yy += w * dy * dy; xy += w * dx * dy;
                }
            return new[] { cx, cy, xx / s, yy / s, xy / s };
        }
    }

    /// <summary>Fibre coupling efficiency: the overlap integral of the field with the fibre mode.</summary>
    public class FiberCouplingEfficiencyEvaluation
    {
        public SpreadSheetObjectUsedIn UsedIn { get; set; }
        public bool SpecificationByGaussianFiberMode { get; set; }
        public bool SpecificationOfGaussianFiberModeByNA { get; set; }
        public double NAOfGaussianMode { get; set; }
        public double DiameterOfGaussianMode { get; set; }
        public ComplexAmplitude SignalField { get; set; }
        public bool EffRelatedToInputField { get; set; }
        public ComplexAmplitude InputField { get; set; }
        public DetectorResultObject Result { get; private set; }

        /// <summary>
        /// η = Σ over polarizations |Σ E·M*·dA|² / (Σ|M|²·dA · P): P is the field's power (or the incident field's).
        /// A Gaussian mode exp(-r²/w0²) has w0 = λ/(π·NA) or half the mode diameter.
        /// </summary>
        public void Apply(ComplexAmplitude field)
        {
            ComplexAmplitude f = Eval.Spatial(field);
            Vector n = f.SamplingPoints;
            double area = Eval.Area(f);
            ComplexField ex = f.FieldX, ey = f.FieldY;
            Complex ox = Complex.Zero, oy = Complex.Zero, oxy = Complex.Zero;
            double modePower = 0;
            double w0 = SpecificationOfGaussianFiberModeByNA ? f.Wavelength / (Math.PI * NAOfGaussianMode) : DiameterOfGaussianMode / 2;
            if (SpecificationByGaussianFiberMode && !(w0 > 0))
                throw new ArgumentException("The Gaussian fiber mode needs a positive numerical aperture or mode diameter.");
            for (int y = 0; y < n.Y; y++)
                for (int x = 0; x < n.X; x++)
                {
                    double px = f.X(x), py = n.Y > 1 ? f.Y(y) : 0;
                    Complex ax = ComplexAmplitudeInterpolation.ValueAt(f, ex, px, py), ay = ComplexAmplitudeInterpolation.ValueAt(f, ey, px, py);
                    if (SpecificationByGaussianFiberMode)
                    {
                        double g = Math.Exp(-(px * px + py * py) / (w0 * w0));
                        ox += ax * g; oy += ay * g; modePower += g * g;
                    }
                    else
                    {
                        Complex mx = ComplexAmplitudeInterpolation.ValueAt(SignalField, SignalField.FieldX, px, py);
                        Complex my = ComplexAmplitudeInterpolation.ValueAt(SignalField, SignalField.FieldY, px, py);
                        oxy += ax * mx.Conjugate + ay * my.Conjugate;
                        modePower += mx.Norm() + my.Norm();
                    }
                }
            double power = EffRelatedToInputField && InputField != null ? InputField.Power() : f.Power();
            double overlap = SpecificationByGaussianFiberMode ? (ox.Norm() + oy.Norm()) : oxy.Norm();
            double eta = modePower > 0 && power > 0 ? overlap * area * area / (modePower * area * power) : 0;
            Result = new DetectorResultObject(new List<PhysicalValue> { new PhysicalValue(eta, PhysicalProperty.Efficiency, "Fiber Coupling Efficiency") }, "Fiber Coupling Efficiency");
        }
    }

    /// <summary>Settings of the spherical phase fit.</summary>
    public class SphericalPhaseFitSettings
    {
        public WavefrontReferenceType ReferenceWavefront { get; set; }
    }

    /// <summary>
    /// Zernike (fringe) or Seidel aberrations of the wavefront: the phase of Ex (or Ey) is unwrapped in the aperture
    /// (|E|² ≥ 1 % of the maximum, unit circle = farthest aperture sample from the intensity centroid) and fitted by
    /// least squares; coefficients are wavefront lengths (phase·λ/2π).
    /// </summary>
    public class ZernikeDecompositionLPE : IDisposable
    {
        public AberrationsType FittedAberrations { get; set; }
        public SphericalPhaseFitSettings SphericalPhaseFitSettings { get; } = new SphericalPhaseFitSettings();
        /// <summary>Highest radial order n of the fitted Zernike polynomials.</summary>
        public int PolynomialDegree { get; set; } = 4;
        public bool UsedInMainWindow { get; set; }
        public bool EvaluateEy { get; set; }

        public void Dispose() { }

        public List<DetectorResultObject> EvaluateDetector(ComplexAmplitude field)
        {
            ComplexAmplitude f = Eval.Spatial(field);
            ComplexField c = EvaluateEy ? f.FieldY : f.FieldX;
            Vector n = c.SamplingPoints;
            double max = 0, s = 0, sx = 0, sy = 0;
            foreach (Complex v in c._v) max = Math.Max(max, v.Norm());
            if (max == 0) throw new ArgumentException("The evaluated field component is zero everywhere.");
            for (int y = 0; y < n.Y; y++)
                for (int x = 0; x < n.X; x++)
                {
                    double w = c[x, y].Norm();
                    if (w < 0.01 * max) continue;
                    s += w; sx += w * f.X(x); sy += w * f.Y(y);
                }
            double cx = sx / s, cy = sy / s;
            double[] phase = unwrap(c, max);
            var pts = new List<(double x, double y, double phase)>();
            double radius = 0;
            for (int y = 0; y < n.Y; y++)
                for (int x = 0; x < n.X; x++)
                {
                    if (c[x, y].Norm() < 0.01 * max) continue;
                    double px = f.X(x), py = f.Y(y);
                    pts.Add((px - cx, py - cy, phase[x + y * n.X] + f.LinearPhaseFunction.GetValue(px, py)));
                    radius = Math.Max(radius, Math.Sqrt((px - cx) * (px - cx) + (py - cy) * (py - cy)));
                }
            int degree = FittedAberrations == AberrationsType.Seidel ? 4 : Math.Max(0, PolynomialDegree);
            var terms = fringeTerms(degree, FittedAberrations == AberrationsType.Seidel ? 9 : int.MaxValue);
            bool sphere = SphericalPhaseFitSettings.ReferenceWavefront == WavefrontReferenceType.SphericalPhase;
            var A = Matrix<double>.Build.Dense(pts.Count, terms.Count);
            var b = Vector<double>.Build.Dense(pts.Count);
            for (int i = 0; i < pts.Count; i++)
            {
                double rho = Math.Sqrt(pts[i].x * pts[i].x + pts[i].y * pts[i].y) / radius, theta = Math.Atan2(pts[i].y, pts[i].x);
                for (int t = 0; t < terms.Count; t++) A[i, t] = zernike(terms[t].n, terms[t].m, terms[t].sin, rho, theta);
                b[i] = pts[i].phase;
            }
            Vector<double> z = A.QR().Solve(b) * (f.Wavelength / (2 * Math.PI * f.RefractiveIndex));
            if (sphere)
            {
                // the reference is the best-fitting sphere: its piston and defocus are not aberrations
                for (int t = 0; t < terms.Count; t++) if (terms[t].m == 0 && terms[t].n <= 2) z[t] = 0;
            }
            var values = new List<PhysicalValue>();
            if (FittedAberrations == AberrationsType.ZernikeFringe)
                for (int t = 0; t < terms.Count; t++)
                    values.Add(new PhysicalValue(z[t], PhysicalProperty.Length, "Zernike Fringe Coefficient Z" + terms[t].index));
            else
            {
                double Z(int j) => z[j - 1];
                double tx = Z(2) - 2 * Z(7), ty = Z(3) - 2 * Z(8);
                double q = Math.Sqrt(Z(5) * Z(5) + Z(6) * Z(6)), f0 = 2 * Z(4) - 6 * Z(9);
                double sign = f0 >= 0 ? -1 : 1;      // chosen so that |focus| is smallest
                values.Add(new PhysicalValue(Math.Sqrt(tx * tx + ty * ty), PhysicalProperty.Length, "Seidel Tilt"));
                values.Add(new PhysicalValue(Math.Atan2(ty, tx), PhysicalProperty.Angle, "Seidel Tilt Angle"));
                values.Add(new PhysicalValue(f0 + sign * q, PhysicalProperty.Length, "Seidel Defocus"));
                values.Add(new PhysicalValue(-2 * sign * q, PhysicalProperty.Length, "Seidel Astigmatism"));
                values.Add(new PhysicalValue(0.5 * Math.Atan2(Z(6), Z(5)), PhysicalProperty.Angle, "Seidel Astigmatism Angle"));
                values.Add(new PhysicalValue(3 * Math.Sqrt(Z(7) * Z(7) + Z(8) * Z(8)), PhysicalProperty.Length, "Seidel Coma"));
                values.Add(new PhysicalValue(Math.Atan2(Z(8), Z(7)), PhysicalProperty.Angle, "Seidel Coma Angle"));
                values.Add(new PhysicalValue(6 * Z(9), PhysicalProperty.Length, "Seidel Spherical Aberration"));
            }
            return new List<DetectorResultObject> { new DetectorResultObject(values, FittedAberrations == AberrationsType.Seidel ? "Seidel Aberrations" : "Zernike Fringe Aberrations") };
        }

        /// <summary>Zernike terms in fringe order (group d = (n+m)/2, m descending, cos before sin) with n ≤ degree.</summary>
        static List<(int index, int n, int m, bool sin)> fringeTerms(int degree, int maxIndex)
        {
            var r = new List<(int, int, int, bool)>();
            int index = 0;
            for (int d = 0; d <= degree; d++)
                for (int m = d; m >= 0; m--)
                {
                    int n = 2 * d - m;
                    foreach (bool sin in m == 0 ? new[] { false } : new[] { false, true })
                    {
                        index++;
                        if (n <= degree && index <= maxIndex) r.Add((index, n, m, sin));
                    }
                }
            return r;
        }

        static double zernike(int n, int m, bool sin, double rho, double theta)
        {
            double R = 0;
            for (int k = 0; k <= (n - m) / 2; k++)
                R += (k % 2 == 0 ? 1 : -1) * fact(n - k) / (fact(k) * fact((n + m) / 2 - k) * fact((n - m) / 2 - k)) * Math.Pow(rho, n - 2 * k);
            return m == 0 ? R : R * (sin ? Math.Sin(m * theta) : Math.Cos(m * theta));
        }

        static double fact(int k) { double f = 1; for (int i = 2; i <= k; i++) f *= i; return f; }

        /// <summary>Phase unwrapped along the row of the brightest sample, then along each column from it.</summary>
        static double[] unwrap(ComplexField c, double max)
        {
            Vector n = c.SamplingPoints;
            int start = Array.FindIndex(c._v, v => v.Norm() == max);
            int y0 = start / n.X;
            double[] p = new double[n.X * n.Y];
            Func<double, double> wrap = a => a - 2 * Math.PI * Math.Round(a / (2 * Math.PI));
            p[start] = c._v[start].Arg();
            for (int x = start % n.X + 1; x < n.X; x++) p[x + y0 * n.X] = p[x - 1 + y0 * n.X] + wrap(c[x, y0].Arg() - c[x - 1, y0].Arg());
            for (int x = start % n.X - 1; x >= 0; x--) p[x + y0 * n.X] = p[x + 1 + y0 * n.X] + wrap(c[x, y0].Arg() - c[x + 1, y0].Arg());
            for (int x = 0; x < n.X; x++)
            {
                for (int y = y0 + 1; y < n.Y; y++) p[x + y * n.X] = p[x + (y - 1) * n.X] + wrap(c[x, y].Arg() - c[x, y - 1].Arg());
                for (int y = y0 - 1; y >= 0; y--) p[x + y * n.X] = p[x + (y + 1) * n.X] + wrap(c[x, y].Arg() - c[x, y + 1].Arg());
            }
            return p;
        }
    }

    /// <summary>Power of a field from its summed intensity.</summary>
    public static class EnergyDensityDetectorLPE
    {
        const double VacuumImpedance = 376.730313668;

        /// <summary>P = n/(2·Z0) · Σ(|Ex|² + |Ey|²) · dx · dy (W, for E in V/m).</summary>
        public static PhysicalValue CalculatePower(double sumOfSquaredAmplitudes, ComplexAmplitude field, string commentSuffix)
        {
            double n = field.RefractiveIndex;
            double p = n / (2 * VacuumImpedance) * sumOfSquaredAmplitudes * Eval.Area(field);
            return new PhysicalValue(p, PhysicalProperty.OpticalPower, "Paraxial Power" + commentSuffix);
        }
    }
}
