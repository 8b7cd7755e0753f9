// Stands in for CenterSpace NMath (commercial numerics library): the complex vector type CenterSpace.NMath.Core.DoubleComplexVector.
using System;

namespace CenterSpace.NMath.Core
{
    /// <summary>A complex number of NMath.</summary>
    [Serializable]
    public struct DoubleComplex
    {
        public double Real;
        public double Imag;
        public DoubleComplex(double real, double imag) { Real = real; Imag = imag; }
        public override string ToString() => "(" + Real + ", " + Imag + ")";
    }

    /// <summary>A vector of complex numbers.</summary>
    [Serializable]
    public class DoubleComplexVector
    {
        readonly DoubleComplex[] _data;

        public DoubleComplexVector(int length) { _data = new DoubleComplex[length]; }

        public int Length => _data.Length;

        public DoubleComplex this[int index]
        {
            get => _data[index];
            set => _data[index] = value;
        }
    }
}
