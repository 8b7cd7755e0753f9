// Stands in for the host API's complex 2×2 matrix VirtualLabAPI.Core.Numerics.Matrix2x2C (Jones, Fresnel and Rayleigh matrices).
using System;

namespace VirtualLabAPI.Core.Numerics
{
    [Serializable]
    public struct Matrix2x2C
    {
        public Complex MEntry11 { get; set; }
        public Complex MEntry12 { get; set; }
        public Complex MEntry21 { get; set; }
        public Complex MEntry22 { get; set; }

        public Matrix2x2C(Complex m11, Complex m12, Complex m21, Complex m22)
        {
            MEntry11 = m11; MEntry12 = m12; MEntry21 = m21; MEntry22 = m22;
        }

        /// <summary>The diagonal matrix with the given value on the diagonal.</summary>
        public Matrix2x2C(Complex diagonal) : this(diagonal, Complex.Zero, Complex.Zero, diagonal) { }

        public static Matrix2x2C operator *(Matrix2x2C a, Matrix2x2C b) => new Matrix2x2C(
            a.MEntry11 * b.MEntry11 + a.MEntry12 * b.MEntry21, a.MEntry11 * b.MEntry12 + a.MEntry12 * b.MEntry22,
            a.MEntry21 * b.MEntry11 + a.MEntry22 * b.MEntry21, a.MEntry21 * b.MEntry12 + a.MEntry22 * b.MEntry22);
        public static VectorC operator *(Matrix2x2C a, VectorC v) =>
            new VectorC(a.MEntry11 * v.X + a.MEntry12 * v.Y, a.MEntry21 * v.X + a.MEntry22 * v.Y);
        public override string ToString() => "[" + MEntry11 + ", " + MEntry12 + "; " + MEntry21 + ", " + MEntry22 + "]";
    }
}
