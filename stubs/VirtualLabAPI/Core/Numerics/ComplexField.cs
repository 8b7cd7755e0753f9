// Stand-in for the host API's sampled complex matrix (VirtualLabAPI.Core.Numerics.ComplexField) and
// its 1D forms used by data arrays (ComplexFieldDerivative1D, CFieldDerivative1DReal, ComplexField1DArray).
using System;
using System.Collections.Generic;

namespace VirtualLabAPI.Core.Numerics
{
    /// <summary>A matrix of complex samples, X index running fastest. A field with one row or column is 1D.</summary>
    [Serializable]
    public class ComplexField : ICloneable
    {
        internal Complex[] _v;
        internal int _nx, _ny;
        bool _isComplex = true;
        PrecisionMode _precision = PrecisionMode.Double;

        public ComplexField(Vector samplingPoints) : this(samplingPoints, true, PrecisionMode.Double) { }

        public ComplexField(Vector samplingPoints, bool isComplex, PrecisionMode precision = PrecisionMode.Double)
        {
            if (samplingPoints.X < 1 || samplingPoints.Y < 1)
                throw new ArgumentException("A complex field needs at least one sampling point in each direction.");
            _nx = samplingPoints.X;
            _ny = samplingPoints.Y;
            _v = new Complex[_nx * _ny];
            _isComplex = isComplex;
            _precision = precision;
        }

        public ComplexField(Vector samplingPoints, bool isComplex, PrecisionMode precision, Complex value)
            : this(samplingPoints, isComplex, precision)
        {
            for (int i = 0; i < _v.Length; i++) _v[i] = value;
        }

        /// <summary>Samples a function of the sample indices (x index, y index).</summary>
        public ComplexField(Vector samplingPoints, PrecisionMode precision, Func<double, double, Complex> function, VirtualLabAPI.Core.Threading.ParallelizationType parallelization)
            : this(samplingPoints, true, precision)
        {
            VirtualLabAPI.Core.Threading.ParallelFor.Start((int y) =>
            {
                for (int x = 0; x < _nx; x++) _v[x + y * _nx] = function(x, y);
            }, _ny, parallelization);
        }

        public ComplexField(ComplexField other)
        {
            _nx = other._nx;
            _ny = other._ny;
            _v = (Complex[])other._v.Clone();
            _isComplex = other._isComplex;
            _precision = other._precision;
        }

        public Vector SamplingPoints { get { return new Vector(_nx, _ny); } }

        /// <summary>Number of samples of a 1D field.</summary>
        public int SamplingPointsOneD { get { return _nx * _ny; } }

        public bool IsOneD { get { return _nx == 1 || _ny == 1; } }

        public bool IsComplex { get { return _isComplex; } set { _isComplex = value; } }

        public PrecisionMode Precision { get { return _precision; } }

        public Complex this[int x, int y]
        {
            get { return _v[x + y * _nx]; }
            set { _v[x + y * _nx] = value; }
        }

        /// <summary>Sample of a 1D field (or the linear index of a 2D field).</summary>
        public Complex this[int i]
        {
            get { return _v[i]; }
            set { _v[i] = value; }
        }

        public Complex this[long x, long y]
        {
            get { return this[(int)x, (int)y]; }
            set { this[(int)x, (int)y] = value; }
        }

        public Complex this[long i]
        {
            get { return this[(int)i]; }
            set { this[(int)i] = value; }
        }

        /// <summary>Divides all samples by the largest magnitude (an all-zero field stays unchanged).</summary>
        public void Normalize()
        {
            double max = 0;
            for (int i = 0; i < _v.Length; i++) max = Math.Max(max, _v[i].Abs());
            if (max > 0)
                for (int i = 0; i < _v.Length; i++) _v[i] = _v[i] / max;
        }

        /// <summary>Position (x, y) of the smallest value of the given part.</summary>
        public Vector GetMinValuePosition(ComplexPart part) { return ComplexFieldEvaluation.GetMinValuePosition(this, part); }

        public virtual object Clone() { return new ComplexField(this); }

        /// <summary>Swaps X and Y.</summary>
        public void Transpose()
        {
            Complex[] t = new Complex[_v.Length];
            for (int y = 0; y < _ny; y++)
                for (int x = 0; x < _nx; x++)
                    t[y + x * _ny] = _v[x + y * _nx];
            _v = t;
            int n = _nx; _nx = _ny; _ny = n;
        }

        internal ComplexField Map(Func<Complex, Complex> f)
        {
            ComplexField r = new ComplexField(this);
            for (int i = 0; i < r._v.Length; i++) r._v[i] = f(r._v[i]);
            return r;
        }

        internal static ComplexField Combine(ComplexField a, ComplexField b, Func<Complex, Complex, Complex> f)
        {
            if (a._nx != b._nx || a._ny != b._ny)
                throw new ArgumentException("The complex fields have different numbers of sampling points.");
            ComplexField r = new ComplexField(a);
            r._isComplex = a._isComplex || b._isComplex;
            for (int i = 0; i < r._v.Length; i++) r._v[i] = f(a._v[i], b._v[i]);
            return r;
        }

        public static ComplexField operator *(ComplexField a, Complex c) { return a.Map(v => v * c); }
        public static ComplexField operator *(ComplexField a, double d) { return a.Map(v => v * d); }
        public static ComplexField operator +(ComplexField a, ComplexField b) { return Combine(a, b, (u, v) => u + v); }
    }

    /// <summary>A 1D complex field as stored in a 1D data array (one subset).</summary>
    [Serializable]
    public class ComplexFieldDerivative1D : ComplexField
    {
        public ComplexFieldDerivative1D(ComplexField field) : base(field)
        {
            if (!field.IsOneD) throw new ArgumentException("The field must be one-dimensional.");
            if (_ny != 1) Transpose();
        }

        public override object Clone() { return new ComplexFieldDerivative1D(this); }
    }

    /// <summary>A real-valued 1D field, e.g. the coordinates of nonequidistant 1D data.</summary>
    [Serializable]
    public class CFieldDerivative1DReal : ComplexField
    {
        public CFieldDerivative1DReal(int numberOfPoints) : base(new Vector(numberOfPoints, 1), false) { }

        internal CFieldDerivative1DReal(double[] values) : this(values.Length)
        {
            for (int i = 0; i < values.Length; i++) _v[i] = values[i];
        }

        public new double this[int i]
        {
            get { return _v[i].Re; }
            set { _v[i] = value; }
        }
    }

    /// <summary>The subsets of a 1D (or gridless) data array.</summary>
    [Serializable]
    public class ComplexField1DArray
    {
        readonly List<ComplexFieldDerivative1D> _fields;

        public ComplexField1DArray(params ComplexField[] fields)
        {
            _fields = new List<ComplexFieldDerivative1D>();
            foreach (ComplexField f in fields) _fields.Add(f as ComplexFieldDerivative1D ?? new ComplexFieldDerivative1D(f));
        }

        public ComplexFieldDerivative1D this[long index]
        {
            get { return _fields[(int)index]; }
            set { _fields[(int)index] = value; }
        }

        public int Length { get { return _fields.Count; } }

        internal ComplexField1DArray Copy()
        {
            ComplexFieldDerivative1D[] f = new ComplexFieldDerivative1D[_fields.Count];
            for (int i = 0; i < f.Length; i++) f[i] = new ComplexFieldDerivative1D(_fields[i]);
            return new ComplexField1DArray(f);
        }
    }
}
