// Stands in for the host API's VirtualLabAPI.Core.Numerics.SpecialFunctions (Ince polynomials and elliptic coordinates).
using System;
using System.Linq;
using CenterSpace.NMath.Core;
using MathNet.Numerics.LinearAlgebra;

namespace VirtualLabAPI.Core.Numerics
{
    public static class SpecialFunctions
    {
        /// <summary>
        /// The Fourier coefficients A_n of the even Ince polynomial C_p^m(η, ε) = Σ A_n cos(nη), n = 0, 2, …, p (p even) or 1, 3, …, p (p odd).
        /// </summary>
        public static DoubleComplexVector EvenInceCoefficient(int p, int m, double ellipticity)
        {
            checkOrderAndDegree(p, m, true);
            return inceCoefficients(p, m, ellipticity, true);
        }

        /// <summary>
        /// The Fourier coefficients B_n of the odd Ince polynomial S_p^m(η, ε) = Σ B_n sin(nη), n = 2, 4, …, p (p even) or 1, 3, …, p (p odd).
        /// </summary>
        public static DoubleComplexVector OddInceCoefficient(int p, int m, double ellipticity)
        {
            checkOrderAndDegree(p, m, false);
            return inceCoefficients(p, m, ellipticity, false);
        }

        static void checkOrderAndDegree(int p, int m, bool even)
        {
            int lowest = even ? 0 : 1;
            if (p < lowest || m < lowest || m > p || ((p - m) & 1) != 0)
                throw new ArgumentException("No " + (even ? "even" : "odd") + " Ince polynomial of order " + p + " and degree " + m + ".");
        }

        /// <summary>The harmonic n of coefficient index i.</summary>
        static int harmonic(int p, int index, bool even) => 2 * index + ((p & 1) == 1 ? 1 : (even ? 0 : 2));

        /// <summary>
        /// Inserting the series into Ince's equation y'' + ε sin(2η) y' + (a − pε cos(2η)) y = 0 gives a·A = M·A with the
        /// tridiagonal M: M[n,n] = n², M[n,n−2] = ε(p − n + 2)/2, M[n,n+2] = ε(p + n + 2)/2, plus the terms folded back at
        /// the lowest harmonic. The eigenvector of the (m-th smallest) eigenvalue a holds the coefficients of degree m.
        /// </summary>
        static DoubleComplexVector inceCoefficients(int p, int m, double ellipticity, bool even)
        {
            bool pOdd = (p & 1) == 1;
            int size = pOdd ? (p + 1) / 2 : (even ? p / 2 + 1 : p / 2);
            double e = ellipticity;
            var matrix = Matrix<double>.Build.Dense(size, size);
            for (int i = 0; i < size; i++)
            {
                int n = harmonic(p, i, even);
                matrix[i, i] = n * n;
                if (i > 0)
                    matrix[i, i - 1] = e * (p - n + 2) / 2;
                if (i < size - 1)
                    matrix[i, i + 1] = e * (p + n + 2) / 2;
            }
            if (pOdd)
                matrix[0, 0] += (even ? 1 : -1) * e * (p + 1) / 2;
            else if (even && size > 1)
                matrix[1, 0] = e * p;

            var evd = matrix.Evd();
            int[] order = Enumerable.Range(0, size).OrderBy(k => evd.EigenValues[k].Real).ToArray();
            int index = pOdd ? (m - 1) / 2 : (even ? m / 2 : m / 2 - 1);
            Vector<double> vector = evd.EigenVectors.Column(order[index]);

            // Norm: Σ A_n² = 1 (with 2A_0² for the constant term); sign: C(0) > 0 for even, S'(0) > 0 for odd polynomials.
            double norm = 0, sign = 0;
            for (int i = 0; i < size; i++)
            {
                int n = harmonic(p, i, even);
                norm += (n == 0 ? 2 : 1) * vector[i] * vector[i];
                sign += even ? vector[i] : n * vector[i];
            }
            double scale = (sign < 0 ? -1 : 1) / Math.Sqrt(norm);
            var coefficients = new DoubleComplexVector(size);
            for (int i = 0; i < size; i++)
                coefficients[i] = new DoubleComplex(vector[i] * scale, 0);
            return coefficients;
        }

        /// <summary>The Ince polynomial Σ c_i cos(n_i z) (even) or Σ c_i sin(n_i z) (odd) at a complex argument.</summary>
        public static Complex IncePoly(int p, Complex z, DoubleComplexVector coefficients, bool evenPolynomial)
        {
            Complex sum = Complex.Zero;
            for (int i = 0; i < coefficients.Length; i++)
            {
                Complex nz = z * harmonic(p, i, evenPolynomial);
                Complex c = new Complex(coefficients[i].Real, coefficients[i].Imag);
                sum += c * (evenPolynomial ? Complex.Cos(nz) : Complex.Sin(nz));
            }
            return sum;
        }

        /// <summary>
        /// The elliptic coordinates (ξ, η) of (x, y) for the semi-focal distance f: x = f cosh ξ cos η, y = f sinh ξ sin η,
        /// with ξ ≥ 0 and −π &lt; η ≤ π.
        /// </summary>
        public static VectorD ConvertToEllipticalCoordinatesForIncePolynomials(VectorD position, double f)
        {
            var z = new System.Numerics.Complex(position.X / f, position.Y / f);
            // acosh(z) = log(z + √(z+1)·√(z−1)) on the principal branch gives Re ≥ 0.
            var w = System.Numerics.Complex.Log(z + System.Numerics.Complex.Sqrt(z + 1) * System.Numerics.Complex.Sqrt(z - 1));
            if (w.Real < 0)
                w = -w;
            return new VectorD(w.Real, w.Imaginary);
        }
    }
}
