// Stands in for the host API's VirtualLabAPI.Core.Numerics.MathFunctions and EqualityIntent.
using System;

namespace VirtualLabAPI.Core.Numerics
{
    /// <summary>How strictly two objects are compared.</summary>
    public enum EqualityIntent
    {
        Exact,
    }

    public static class MathFunctions
    {
        public static double Pow(double x, int n)
        {
            double r = 1;
            double b = n < 0 ? 1 / x : x;
            for (int k = Math.Abs(n); k > 0; k >>= 1, b *= b)
                if ((k & 1) == 1) r *= b;
            return r;
        }

        public static bool IsOdd(int n) => (n & 1) == 1;
        public static double DegreeToRadian(double degree) => degree * Math.PI / 180.0;
        public static double RadianToDegree(double radian) => radian * 180.0 / Math.PI;
        public static double Tan(double x) => Math.Tan(x);
        public static double Cos(double x) => Math.Cos(x);

        /// <summary>Reduces a phase to the interval (-π, π].</summary>
        public static double ReducedPhase(double phase)
        {
            double r = Math.IEEERemainder(phase, 2 * Math.PI);
            return r <= -Math.PI ? r + 2 * Math.PI : r;
        }

        /// <summary>The real n with n(n+1)/2 = value (the index of a triangle number).</summary>
        public static double IndexOfTriangleNumber(double value) => (Math.Sqrt(8.0 * value + 1) - 1) / 2;
    }
}
