// Stand-in for the host API's linear function a·x + b·y + c (VirtualLabAPI.Core.Functions.LinearFunction),
// used as the analytic linear phase of a complex amplitude (phase in rad, x and y in m).
using System;

namespace VirtualLabAPI.Core.Functions
{
    [Serializable]
    public class LinearFunction
    {
        public LinearFunction(double a, double b, double c) { A = a; B = b; C = c; }

        /// <summary>Slope in x (for a phase: kx in rad/m).</summary>
        public double A { get; }
        /// <summary>Slope in y (for a phase: ky in rad/m).</summary>
        public double B { get; }
        /// <summary>Constant.</summary>
        public double C { get; }

        public double GetValue(double x, double y) { return A * x + B * y + C; }

        public static bool operator ==(LinearFunction f, LinearFunction g)
        {
            if (ReferenceEquals(f, g)) return true;
            if (f is null || g is null) return false;
            return f.A == g.A && f.B == g.B && f.C == g.C;
        }

        public static bool operator !=(LinearFunction f, LinearFunction g) { return !(f == g); }

        public override bool Equals(object obj) { return obj is LinearFunction f && this == f; }

        public override int GetHashCode() { return A.GetHashCode() ^ B.GetHashCode() * 397 ^ C.GetHashCode(); }
    }
}
