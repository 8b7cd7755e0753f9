// Stand-in for the host program's free-space propagation operators (VirtualLabAPI.Core.FreeSpacePropagation):
// angular spectrum of plane waves (transfer function exp(i·kz·z)), paraxial Fresnel transfer function,
// Fraunhofer far field by FFT or by a direct Fourier sum, geometrical optics (samples moved along the local
// phase gradient) and the automatic choice between them by the Fresnel number.
using System;
using System.Threading;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.Propagation;

namespace VirtualLabAPI.Core.FreeSpacePropagation
{
    /// <summary>How the far field is computed.</summary>
    public enum FarFieldPropagationMode
    {
        ApproximationViaFFT,
        BruteForce
    }

    /// <summary>Basic parameters of the far-field operator.</summary>
    public static class BasicParameter
    {
        /// <summary>Shape of the aperture of the far-field window.</summary>
        public enum eApertureShape
        {
            Rectangular
        }
    }

    public static class ElementaryFieldScalingPropagationOperators
    {
        /// <summary>Angular spectrum of plane waves: spectrum times exp(i·kz·z), kz = √((2πn/λ)² − (2πν)²); evanescent waves decay.
        /// The window is kept (periodic boundary); the accuracy factor is not used.</summary>
        public static ComplexAmplitude Spw(ComplexAmplitude field, double propagationDistance, Complex refractiveIndex, double accuracyFactor,
                                           CancellationToken cancellationToken, out bool calculationAborted)
        {
            calculationAborted = false;
            double k0 = 2 * Math.PI / field.Wavelength;
            return transferFunctionPropagation(field, (nx, ny) =>
            {
                Complex kz = InterfaceInteractionSupportFunctions.Kz(refractiveIndex, k0, 4 * Math.PI * Math.PI * (nx * nx + ny * ny));
                if (kz.Im > 0 && propagationDistance < 0) return Complex.Zero;
                return Complex.Exp(new Complex(0, 1) * kz * propagationDistance);
            });
        }

        /// <summary>Paraxial (Fresnel) propagation: spectrum times exp(i·k·z)·exp(−iπλz·ν²/n).</summary>
        public static ComplexAmplitude Frt(ComplexAmplitude field, double propagationDistance, Complex refractiveIndex, double accuracyFactor,
                                           ref bool calculationAborted)
        {
            double n = refractiveIndex.Re, k = 2 * Math.PI * n / field.Wavelength;
            return transferFunctionPropagation(field, (nx, ny) =>
                Complex.Polar(1, k * propagationDistance - Math.PI * field.Wavelength * propagationDistance * (nx * nx + ny * ny) / n));
        }

        /// <summary>
        /// Fraunhofer far field at distance z: the spectrum Û(ν) (by FFT or by a direct Fourier sum) put on the grid
        /// x' = λzν/n (sampling λz/(N·dx·n)). Paraxial: U = −i·n/(λz)·exp(ik(z + r²/2z))·Û(n·x'/λz); otherwise
        /// U = −i·n·z/(λR²)·exp(ikR)·Û(n·x'/λR), R = √(z² + r²) (1D fields: square root of the prefactor). The window,
        /// aperture and output sampling arguments are not used.
        /// </summary>
        public static ComplexAmplitude FarFieldPropagation(ComplexAmplitude field, double propagationDistance, Complex refractiveIndex,
            double accuracyFactor, bool useAutomaticSampling, int embeddingFactor, VectorD outputWindowSize, BasicParameter.eApertureShape apertureShape,
            double apertureSize, bool useAutomaticOutputSampling, double oversamplingFactor, int numberOfSamplingPoints, SamplingParameters outputSampling,
            ref bool calculationAborted, InterpolationMethod interpolationMethod, FarFieldPropagationMode farFieldPropagationMode, bool paraxialMode)
        {
            double n = refractiveIndex.Re, lambda = field.Wavelength, z = propagationDistance, k = 2 * Math.PI * n / lambda;
            ComplexAmplitude spectrum = new ComplexAmplitude(field);
            bool twoD = spectrum.SamplingPoints.Y > 1;
            if (spectrum.IsSpatial)
            {
                if (farFieldPropagationMode == FarFieldPropagationMode.BruteForce)
                    directFourierTransform(spectrum);
                else
                    Transformations.Fourier_Physical(spectrum);
            }
            ComplexAmplitude result = new ComplexAmplitude(spectrum);
            result._spectral = false;
            result._shift = new VectorD(0, 0);
            result.SamplingDistance = new VectorD(Math.Abs(lambda * z * spectrum.SamplingDistance.X / n),
                                                  twoD ? Math.Abs(lambda * z * spectrum.SamplingDistance.Y / n) : spectrum.SamplingDistance.Y);
            Vector np = result.SamplingPoints;
            ComplexField[] sourceComponents = { spectrum._fx, spectrum._fy };
            ComplexField[] targetComponents = { result._fx, result._fy };
            for (int c = 0; c < 2; c++)
            {
                if (sourceComponents[c] == null) continue;
                for (int j = 0; j < np.Y; j++)
                    for (int i = 0; i < np.X; i++)
                    {
                        double x = result.X(i), y = twoD ? result.Y(j) : 0, r2 = x * x + y * y;
                        double R = paraxialMode ? z : Math.Sqrt(z * z + r2) * Math.Sign(z);
                        Complex prefactor = new Complex(0, -n / (lambda * R)) * (z / R);
                        Complex value = paraxialMode
                            ? sourceComponents[c][i, j] * Complex.Polar(1, k * (z + r2 / (2 * z)))
                            : ComplexAmplitudeInterpolation.ValueAt(spectrum, sourceComponents[c], n * x / (lambda * R), twoD ? n * y / (lambda * R) : spectrum.Y(j)) * Complex.Polar(1, k * R);
                        targetComponents[c][i, j] = (twoD ? prefactor : Complex.Sqrt(new Complex(0, -n / (lambda * R))) * (z / R)) * value;
                    }
            }
            return result;
        }

        /// <summary>
        /// Geometrical optics: every sample moves along its local direction (kx, ky from the phase gradient,
        /// kz = √(k² − kx² − ky²)) by z·(kx, ky)/kz and gains the phase k·z·k/kz; energy and phase are splatted onto
        /// a grid of the input sampling distance that covers the moved samples. Level and accuracy factors are not used.
        /// </summary>
        public static ComplexAmplitude GeometricalOpticsPropagation(ComplexAmplitude field, double propagationDistance, Complex refractiveIndex,
            PhaseDerivativeApproximationLevel approximationLevel, double accuracyFactorChannels, double accuracyFactorRays)
        {
            ComplexAmplitude a = new ComplexAmplitude(field);
            ComplexAmplitudeInterpolation.SampleLinearPhase(a);
            Vector np = a.SamplingPoints;
            bool twoD = np.Y > 1;
            double k = 2 * Math.PI * refractiveIndex.Re / a.Wavelength, z = propagationDistance;
            ComplexField ex = a.FieldX, ey = a.FieldY;
            int count = np.X * np.Y;
            double[] tx = new double[count], ty = new double[count], energy = new double[count], phase = new double[count];
            double maxEnergy = 0;
            for (int j = 0; j < np.Y; j++)
                for (int i = 0; i < np.X; i++)
                {
                    int idx = i + j * np.X;
                    energy[idx] = ex[i, j].Norm() + ey[i, j].Norm();
                    maxEnergy = Math.Max(maxEnergy, energy[idx]);
                }
            double minX = double.MaxValue, maxX = double.MinValue, minY = double.MaxValue, maxY = double.MinValue;
            for (int j = 0; j < np.Y; j++)
                for (int i = 0; i < np.X; i++)
                {
                    int idx = i + j * np.X;
                    ComplexField c = ex[i, j].Norm() >= ey[i, j].Norm() ? ex : ey;
                    double kx = gradient(c, i, j, true) / a.SamplingDistance.X;
                    double ky = twoD ? gradient(c, i, j, false) / a.SamplingDistance.Y : 0;
                    double kz2 = k * k - kx * kx - ky * ky;
                    if (kz2 <= 0 || energy[idx] <= 1e-12 * maxEnergy) { energy[idx] = 0; continue; }
                    double kz = Math.Sqrt(kz2);
                    tx[idx] = a.X(i) + z * kx / kz;
                    ty[idx] = twoD ? a.Y(j) + z * ky / kz : 0;
                    phase[idx] = k * z * k / kz;
                    minX = Math.Min(minX, tx[idx]); maxX = Math.Max(maxX, tx[idx]);
                    minY = Math.Min(minY, ty[idx]); maxY = Math.Max(maxY, ty[idx]);
                }
            ComplexAmplitude result = new ComplexAmplitude(a);
            if (maxX < minX)
                return result;
            VectorD d = a.SamplingDistance;
            int mx = Math.Min(4 * np.X, (int)Math.Ceiling((maxX - minX) / d.X) + 3);
            int my = twoD ? Math.Min(4 * np.Y, (int)Math.Ceiling((maxY - minY) / d.Y) + 3) : 1;
            result._fx = new ComplexField(new Vector(mx, my));
            result._fy = new ComplexField(new Vector(mx, my));
            result._shift = new VectorD((minX + maxX) / 2, twoD ? (minY + maxY) / 2 : 0);
            double[] w = new double[mx * my];
            Complex[] cx = new Complex[mx * my], cy = new Complex[mx * my];
            for (int j = 0; j < np.Y; j++)
                for (int i = 0; i < np.X; i++)
                {
                    int idx = i + j * np.X;
                    if (energy[idx] == 0) continue;
                    VectorD f = result.IndexOf(new VectorD(tx[idx], ty[idx]));
                    int x0 = (int)Math.Floor(f.X), y0 = twoD ? (int)Math.Floor(f.Y) : 0;
                    double fx = f.X - x0, fy = twoD ? f.Y - y0 : 0;
                    Complex p = Complex.Polar(1, phase[idx]);
                    for (int b = 0; b < (twoD ? 2 : 1); b++)
                        for (int e = 0; e < 2; e++)
                        {
                            int xx = x0 + e, yy = y0 + b;
                            if (xx < 0 || xx >= mx || yy < 0 || yy >= my) continue;
                            double weight = (e == 0 ? 1 - fx : fx) * (b == 0 ? 1 - fy : fy);
                            int o = xx + yy * mx;
                            w[o] += weight * energy[idx];
                            cx[o] += weight * ex[i, j] * p;
                            cy[o] += weight * ey[i, j] * p;
                        }
                }
            for (int o = 0; o < w.Length; o++)
            {
                double norm = Math.Sqrt(cx[o].Norm() + cy[o].Norm());
                if (norm == 0) continue;
                double scale = Math.Sqrt(w[o]) / norm;
                result._fx[o] = cx[o] * scale;
                result._fy[o] = cy[o] * scale;
            }
            return result;
        }

        /// <summary>Phase difference of the neighbours of a sample (central, one-sided at the border), in rad per sample.</summary>
        static double gradient(ComplexField c, int i, int j, bool alongX)
        {
            Vector n = c.SamplingPoints;
            int a = alongX ? Math.Max(0, i - 1) : i, b = alongX ? Math.Min(n.X - 1, i + 1) : i;
            int ay = alongX ? j : Math.Max(0, j - 1), by = alongX ? j : Math.Min(n.Y - 1, j + 1);
            int steps = alongX ? b - a : by - ay;
            if (steps == 0) return 0;
            return (c[b, by] * c[a, ay].Conjugate).Arg() / steps;
        }

        /// <summary>Copy of the field propagated by multiplying its spectrum with transfer(νx, νy); the window stays in place.</summary>
        static ComplexAmplitude transferFunctionPropagation(ComplexAmplitude field, Func<double, double, Complex> transfer)
        {
            return Transformations.ApplyInSpectralDomain(field, a =>
            {
                Vector np = a.SamplingPoints;
                bool twoD = np.Y > 1;
                a.ForEachComponent(c =>
                {
                    for (int j = 0; j < np.Y; j++)
                        for (int i = 0; i < np.X; i++)
                            c[i, j] *= transfer(a.X(i), twoD ? a.Y(j) : 0);
                });
                return a;
            });
        }

        /// <summary>The physical spectrum by direct (row and column) Fourier sums on the FFT grid ν = (k − N/2)/(N·dx).</summary>
        static void directFourierTransform(ComplexAmplitude field)
        {
            ComplexAmplitudeInterpolation.SampleLinearPhase(field);
            Vector np = field.SamplingPoints;
            bool twoD = np.Y > 1;
            VectorD d = field.SamplingDistance, dn = new VectorD(1 / (np.X * d.X), twoD ? 1 / (np.Y * d.Y) : d.Y);
            double[] xs = new double[np.X], ys = new double[np.Y];
            for (int i = 0; i < np.X; i++) xs[i] = field.X(i);
            for (int j = 0; j < np.Y; j++) ys[j] = field.Y(j);
            field.ForEachComponent(c =>
            {
                Complex[] line = new Complex[np.X];
                for (int j = 0; j < np.Y; j++)
                {
                    for (int u = 0; u < np.X; u++)
                    {
                        Complex s = Complex.Zero;
                        double nu = (u - np.X / 2) * dn.X;
                        for (int i = 0; i < np.X; i++) s += c[i, j] * Complex.Polar(1, -2 * Math.PI * nu * xs[i]);
                        line[u] = s * d.X;
                    }
                    for (int u = 0; u < np.X; u++) c[u, j] = line[u];
                }
                if (!twoD) return;
                Complex[] col = new Complex[np.Y];
                for (int u = 0; u < np.X; u++)
                {
                    for (int v = 0; v < np.Y; v++)
                    {
                        Complex s = Complex.Zero;
                        double nu = (v - np.Y / 2) * dn.Y;
                        for (int j = 0; j < np.Y; j++) s += c[u, j] * Complex.Polar(1, -2 * Math.PI * nu * ys[j]);
                        col[v] = s * d.Y;
                    }
                    for (int v = 0; v < np.Y; v++) c[u, v] = col[v];
                }
            });
            field._shift = new VectorD(0, 0);
            field.SamplingDistance = dn;
            field._spectral = true;
        }
    }

    /// <summary>
    /// Chooses a free-space operator by the Fresnel number F = n·a²/(λ|z|) of the field (a: half the window diagonal):
    /// far field when F &lt; 0.5·AccuracyFactor, otherwise SPW, Fresnel, geometrical optics or far field, the first allowed.
    /// </summary>
    public class AutomaticSelectionOperator
    {
        public double Distance { get; set; }
        public double AccuracyFactor { get; set; } = 1;
        public double DeviationThreshold { get; set; }
        public bool UseFarField { get; set; } = true;
        public bool UseGoop { get; set; } = true;
        public bool UseSPW { get; set; } = true;
        public bool UseParaxialPropagation { get; set; } = true;
        public SpreadSheetObjectUsedIn UsedIn { get; set; }

        public FieldRepresentationObject Apply(FieldRepresentationObject field)
        {
            if (field is HarmonicFieldsSet set)
            {
                HarmonicFieldsSet result = new HarmonicFieldsSet();
                for (int i = 0; i < set.Count; i++)
                    result.Add(apply(set[i]));
                return result;
            }
            return apply((ComplexAmplitude)field);
        }

        ComplexAmplitude apply(ComplexAmplitude field)
        {
            Complex n = field.EmbeddingMedium.GetComplexRefractiveIndex(field.Wavelength);
            VectorD size = field.SamplingParameters.Diameter;
            double a2 = (size.X * size.X + (field.SamplingPoints.Y > 1 ? size.Y * size.Y : 0)) / 4;
            double fresnelNumber = n.Re * a2 / (field.Wavelength * Math.Abs(Distance));
            string chosen;
            if (UseFarField && fresnelNumber < 0.5 * AccuracyFactor) chosen = "Far Field";
            else if (UseSPW) chosen = "SPW";
            else if (UseParaxialPropagation) chosen = "Fresnel";
            else if (UseGoop) chosen = "Geometrical Optics";
            else if (UseFarField) chosen = "Far Field";
            else throw new ArgumentException("The Automatic Selection Operator has no operator allowed.");
            if (UsedIn == SpreadSheetObjectUsedIn.GuiAndLogging)
                Globals.DataDisplay.LogMessage("Automatic Selection Operator: " + chosen + " operator used (F = " + fresnelNumber.ToString("G4") + ").");
            bool aborted = false;
            switch (chosen)
            {
                case "Far Field":
                    return ElementaryFieldScalingPropagationOperators.FarFieldPropagation(field, Distance, n, AccuracyFactor, true, 1, new VectorD(),
                        BasicParameter.eApertureShape.Rectangular, 0, true, 1, 0, new SamplingParameters(), ref aborted, InterpolationMethod.Cubic,
                        FarFieldPropagationMode.ApproximationViaFFT, false);
                case "SPW":
                    return ElementaryFieldScalingPropagationOperators.Spw(field, Distance, n, AccuracyFactor, CancellationToken.None, out aborted);
                case "Fresnel":
                    return ElementaryFieldScalingPropagationOperators.Frt(field, Distance, n, AccuracyFactor, ref aborted);
                default:
                    return ElementaryFieldScalingPropagationOperators.GeometricalOpticsPropagation(field, Distance, n,
                        PhaseDerivativeApproximationLevel.SecondDerivatives, AccuracyFactor, AccuracyFactor);
            }
        }
    }
}
