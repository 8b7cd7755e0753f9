// Stand-in for the host API's Fourier transforms of fields (VirtualLabAPI.Core.FieldRepresentations.Transformations):
// in-place FFT (MathNet.Numerics) with physical scaling and spectral sampling 1/(N·dx).
using System;
using VirtualLabAPI.Core.Numerics;
using MathNetFourier = MathNet.Numerics.IntegralTransforms.Fourier;
using MathNetOptions = MathNet.Numerics.IntegralTransforms.FourierOptions;
using SComplex = System.Numerics.Complex;

namespace VirtualLabAPI.Core.FieldRepresentations
{
    public static class Transformations
    {
        /// <summary>
        /// Transforms a spatial field into its spectrum in place: E(ν) = dx·dy·Σ E(x)·exp(-2πi ν·x), sampled at
        /// ν = (k - N/2)/(N·dx). The analytic linear phase is sampled onto the data first.
        /// </summary>
        public static void Fourier_Physical(ComplexAmplitude field) { transform(field, false); }

        /// <summary>The inverse of <see cref="Fourier_Physical"/>: E(x) = dν_x·dν_y·Σ E(ν)·exp(+2πi ν·x).</summary>
        public static void InverseFourier_Physical(ComplexAmplitude field) { transform(field, true); }

        /// <summary>
        /// Applies <paramref name="operation"/> to a copy of the field in the spectral domain (its linear phase sampled first);
        /// a spatial field's result is transformed back and keeps the field's window position.
        /// </summary>
        internal static ComplexAmplitude ApplyInSpectralDomain(ComplexAmplitude field, Func<ComplexAmplitude, ComplexAmplitude> operation)
        {
            ComplexAmplitude a = new ComplexAmplitude(field);
            ComplexAmplitudeInterpolation.SampleLinearPhase(a);
            bool spatial = a.IsSpatial;
            VectorD shift = a._shift;
            a._shift = new VectorD(0, 0);
            if (spatial) Fourier_Physical(a);
            ComplexAmplitude result = operation(a);
            if (spatial)
            {
                InverseFourier_Physical(result);
                result._shift = shift;
            }
            return result;
        }

        static void transform(ComplexAmplitude field, bool inverse)
        {
            ComplexAmplitudeInterpolation.SampleLinearPhase(field);
            Vector n = field.SamplingPoints;
            bool twoD = n.Y > 1;
            VectorD d = field.SamplingDistance;
            VectorD shift = field._shift;
            double scale = d.X * (twoD ? d.Y : 1);
            VectorD newD = new VectorD(1.0 / (n.X * d.X), twoD ? 1.0 / (n.Y * d.Y) : d.Y);
            double sign = inverse ? 1 : -1;
            field.ForEachComponent(c =>
            {
                FFT.Centered(c, inverse, twoD, scale);
                // a grid centred at 'shift' gives the phase factor exp(∓2πi ν·shift)
                if (shift.X != 0 || (twoD && shift.Y != 0))
                    for (int y = 0; y < n.Y; y++)
                        for (int x = 0; x < n.X; x++)
                        {
                            double nu = (x - n.X / 2) * newD.X * shift.X + (twoD ? (y - n.Y / 2) * newD.Y * shift.Y : 0);
                            c[x, y] *= Complex.Polar(1, sign * 2 * Math.PI * nu);
                        }
            });
            field._shift = new VectorD(0, 0);
            field.SamplingDistance = newD;
            field._spectral = !field._spectral;
        }
    }
}

namespace VirtualLabAPI.Core.Numerics
{
    /// <summary>Centred discrete Fourier transforms of complex fields (index N/2 is the origin).</summary>
    internal static class FFT
    {
        /// <summary>
        /// In place: F[k] = scale · Σ f[i] · exp(∓2πi (k - c)(i - c)/N), c = N/2, along X (and Y if <paramref name="twoD"/>).
        /// </summary>
        internal static void Centered(ComplexField f, bool inverse, bool twoD, double scale)
        {
            int nx = f._nx, ny = f._ny;
            MathNetOptions opt = inverse ? MathNetOptions.InverseExponent | MathNetOptions.NoScaling : MathNetOptions.NoScaling;
            SComplex[] line = new SComplex[nx];
            for (int y = 0; y < ny; y++)
            {
                for (int x = 0; x < nx; x++) { Complex v = f._v[x + y * nx]; line[mod(x - nx / 2, nx)] = new SComplex(v.Re, v.Im); }
                MathNetFourier.Forward(line, opt);
                for (int x = 0; x < nx; x++) { SComplex v = line[mod(x - nx / 2, nx)]; f._v[x + y * nx] = new Complex(v.Real * scale, v.Imaginary * scale); }
            }
            if (!twoD || ny == 1) return;
            line = new SComplex[ny];
            for (int x = 0; x < nx; x++)
            {
                for (int y = 0; y < ny; y++) { Complex v = f._v[x + y * nx]; line[mod(y - ny / 2, ny)] = new SComplex(v.Re, v.Im); }
                MathNetFourier.Forward(line, opt);
                for (int y = 0; y < ny; y++) { SComplex v = line[mod(y - ny / 2, ny)]; f._v[x + y * nx] = new Complex(v.Real, v.Imaginary); }
            }
        }

        static int mod(int a, int n) { int r = a % n; return r < 0 ? r + n : r; }
    }
}
