// Stand-in for the host API's harmonic field (VirtualLabAPI.Core.FieldRepresentations.ComplexAmplitude):
// sampled Ex/Ey (locally polarized) or one field with a Jones vector (globally polarized), sampling
// distance, wavelength, embedding medium, spatial or spectral domain and an analytic linear phase.
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using VirtualLabAPI.Core.BasicMath;
using VirtualLabAPI.Core.Functions;
using VirtualLabAPI.Core.Materials;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;

namespace VirtualLabAPI.Core.FieldRepresentations
{
    /// <summary>Kind of a complex amplitude.</summary>
    public enum ComplexAmplitudeType { Electric, Harmonic, Signal, SignalRegionFourier }

    /// <summary>
    /// A harmonic field on an equidistant grid. Sample (i, j) sits at x = (i - Nx/2)·dx + shift.x (integer
    /// division), the same in the spatial domain (x in m) and the spectral domain (x = spatial frequency in 1/m).
    /// The analytic linear phase exp(i(A·x + B·y + C)) multiplies the samples.
    /// </summary>
    [Serializable]
    public class ComplexAmplitude : FieldRepresentationObject, ICloneable, VirtualLabAPI.Core.Common.IDocument
    {
        internal ComplexField _fx;         // the field (globally polarized) or Ex (locally polarized)
        internal ComplexField _fy;         // Ey, or null when globally polarized
        internal VectorC _jones = new VectorC(Complex.One, Complex.Zero);
        internal VectorD _shift;           // position of the grid centre
        internal bool _spectral;
        LinearFunction _linearPhase = new LinearFunction(0, 0, 0);

        /// <summary>A globally polarized field (Jones vector (1, 0)) from its samples.</summary>
        public ComplexAmplitude(ComplexField field, bool isSpectral)
        {
            _fx = field;
            _spectral = isSpectral;
        }

        /// <summary>A locally polarized field from its Ex and Ey samples.</summary>
        public ComplexAmplitude(ComplexField ex, ComplexField ey)
        {
            if (ex.SamplingPoints != ey.SamplingPoints)
                throw new ArgumentException("Ex and Ey must have the same number of sampling points.");
            _fx = ex;
            _fy = ey;
        }

        public ComplexAmplitude(ComplexAmplitude other)
        {
            _fx = new ComplexField(other._fx);
            _fy = other._fy == null ? null : new ComplexField(other._fy);
            _jones = other._jones;
            _shift = other._shift;
            _spectral = other._spectral;
            _linearPhase = other._linearPhase;
            SamplingDistance = other.SamplingDistance;
            Wavelength = other.Wavelength;
            EmbeddingMedium = other.EmbeddingMedium;
            ComplexAmplitudeType = other.ComplexAmplitudeType;
        }

        public override object Clone() { return new ComplexAmplitude(this); }

        #region properties

        /// <summary>The sampled field (Ex of a locally polarized field).</summary>
        public ComplexField Field
        {
            get { return _fx; }
            set
            {
                if (value.SamplingPoints != _fx.SamplingPoints && _fy != null)
                    throw new ArgumentException("The field must keep the number of sampling points of Ey.");
                _fx = value;
            }
        }

        public bool IsLocallyPolarized { get { return _fy != null; } }

        /// <summary>Ex: the stored Ex, or the field times the Jones vector's x component.</summary>
        public ComplexField FieldX { get { return IsLocallyPolarized ? _fx : _fx * _jones.X; } }

        /// <summary>Ey: the stored Ey, or the field times the Jones vector's y component.</summary>
        public ComplexField FieldY { get { return IsLocallyPolarized ? _fy : _fx * _jones.Y; } }

        /// <summary>Polarization of a globally polarized field.</summary>
        public VectorC JonesVector
        {
            get { return _jones; }
            set
            {
                if (IsLocallyPolarized) throw new InvalidOperationException("A locally polarized field has no Jones vector.");
                _jones = value;
            }
        }

        public Complex this[int x, int y]
        {
            get { return _fx[x, y]; }
            set { _fx[x, y] = value; }
        }

        /// <summary>Sample of Ex (or the field) or, with <paramref name="secondComponent"/>, of Ey.</summary>
        public Complex this[int x, int y, bool secondComponent]
        {
            get { return (secondComponent ? _fy : _fx)[x, y]; }
            set { (secondComponent ? _fy : _fx)[x, y] = value; }
        }

        public Vector SamplingPoints { get { return _fx.SamplingPoints; } }

        public VectorD SamplingDistance { get; set; } = new VectorD(1e-6, 1e-6);

        public SamplingParameters SamplingParameters { get { return new SamplingParameters(SamplingPoints, SamplingDistance); } }

        /// <summary>Vacuum wavelength in m.</summary>
        public double Wavelength { get; set; } = 532e-9;

        public OpticalMedium EmbeddingMedium { get; set; } = new HomogeneousMedium(new StandardMaterial("Air", 1.0));

        public ComplexAmplitudeType ComplexAmplitudeType { get; set; } = ComplexAmplitudeType.Harmonic;

        public bool IsSpectral { get { return _spectral; } }

        public bool IsSpatial { get { return !_spectral; } }

        public bool IsSignalRegion
        {
            get { return ComplexAmplitudeType == ComplexAmplitudeType.Signal || ComplexAmplitudeType == ComplexAmplitudeType.SignalRegionFourier; }
        }

        /// <summary>The analytic linear phase A·x + B·y + C (rad) on top of the samples.</summary>
        public LinearFunction LinearPhaseFunction
        {
            get { return _linearPhase; }
            set { _linearPhase = value ?? new LinearFunction(0, 0, 0); }
        }

        #endregion

        #region coordinates

        internal double RefractiveIndex { get { return EmbeddingMedium.GetComplexRefractiveIndex(Wavelength).Re; } }

        internal double X(double i) { return (i - _fx._nx / 2) * SamplingDistance.X + _shift.X; }

        internal double Y(double j) { return (j - _fx._ny / 2) * SamplingDistance.Y + _shift.Y; }

        /// <summary>Fractional sample index of a coordinate.</summary>
        internal VectorD IndexOf(VectorD position)
        {
            return new VectorD((position.X - _shift.X) / SamplingDistance.X + _fx._nx / 2,
                               (position.Y - _shift.Y) / SamplingDistance.Y + _fx._ny / 2);
        }

        internal void ForEachComponent(Action<ComplexField> action)
        {
            action(_fx);
            if (_fy != null) action(_fy);
        }

        /// <summary>|Ex|² + |Ey|² per sample.</summary>
        internal double IntensityAt(int i)
        {
            if (_fy != null) return _fx._v[i].Norm() + _fy._v[i].Norm();
            return _fx._v[i].Norm() * _jones.Norm();
        }

        /// <summary>Σ (|Ex|² + |Ey|²) · dx · dy.</summary>
        internal double Power()
        {
            double s = 0;
            for (int i = 0; i < _fx._v.Length; i++) s += IntensityAt(i);
            return s * SamplingDistance.X * (_fx._ny > 1 ? SamplingDistance.Y : 1);
        }

        #endregion

        #region operations

        /// <summary>Swaps X and Y of the samples and the sampling.</summary>
        public void Transpose()
        {
            ForEachComponent(f => f.Transpose());
            SamplingDistance = new VectorD(SamplingDistance.Y, SamplingDistance.X);
            _shift = new VectorD(_shift.Y, _shift.X);
            _linearPhase = new LinearFunction(_linearPhase.B, _linearPhase.A, _linearPhase.C);
        }

        /// <summary>Scales the samples so that the largest amplitude is 1.</summary>
        public void Normalize()
        {
            double max = 0;
            for (int i = 0; i < _fx._v.Length; i++) max = Math.Max(max, IntensityAt(i));
            if (max <= 0) return;
            double f = 1 / Math.Sqrt(max);
            ForEachComponent(c => { for (int i = 0; i < c._v.Length; i++) c._v[i] *= f; });
        }

        /// <summary>Replaces every sample by the given part of it (e.g. its intensity).</summary>
        public void ModifyComplexPart(ComplexPart part, bool keepComplexPart)
        {
            ForEachComponent(c =>
            {
                for (int i = 0; i < c._v.Length; i++) c._v[i] = c._v[i].EvaluateComplexPart(part);
            });
        }

        /// <summary>Multiplies the samples by a function of the physical coordinates (m).</summary>
        public void MultiplyFunctionMeterMeasured(ComplexFunction function, bool parallel)
        {
            int nx = _fx._nx, ny = _fx._ny;
            ForEachComponent(c =>
            {
                for (int y = 0; y < ny; y++)
                    for (int x = 0; x < nx; x++)
                        c._v[x + y * nx] *= function.GetValue(X(x), Y(y));
            });
        }

        /// <summary>
        /// A new field cut down to the smallest window that holds the power portion of Σ|E|² (edge rows and
        /// columns with the least power are removed one at a time while enough power remains), widened by
        /// <paramref name="rangeFactor"/>. The field itself is not changed.
        /// </summary>
        public ComplexAmplitude OptimizeFieldSizeWithTruncation(bool useWeightedPower, double powerPortion, double rangeFactor,
            bool analyticVectorForNonparaxialAllowed, CancellationToken cancellationToken, bool checkPlanarPolarizationFirst)
        {
            int nx = _fx._nx, ny = _fx._ny;
            double[] I = new double[nx * ny];
            double total = 0;
            for (int i = 0; i < I.Length; i++) { I[i] = IntensityAt(i); total += I[i]; }
            int x0 = 0, x1 = nx - 1, y0 = 0, y1 = ny - 1;
            double kept = total, need = Math.Min(1, Math.Max(0, powerPortion)) * total;
            Func<int, int, int, int, double> sum = (ax, bx, ay, by) =>
            {
                double s = 0;
                for (int y = ay; y <= by; y++) for (int x = ax; x <= bx; x++) s += I[x + y * nx];
                return s;
            };
            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();
                double best = double.MaxValue; int edge = -1;
                double[] edges = {
                    x1 > x0 ? sum(x0, x0, y0, y1) : double.MaxValue, x1 > x0 ? sum(x1, x1, y0, y1) : double.MaxValue,
                    y1 > y0 ? sum(x0, x1, y0, y0) : double.MaxValue, y1 > y0 ? sum(x0, x1, y1, y1) : double.MaxValue };
                for (int e = 0; e < 4; e++) if (edges[e] < best) { best = edges[e]; edge = e; }
                if (edge < 0 || kept - best < need) break;
                kept -= best;
                if (edge == 0) x0++; else if (edge == 1) x1--; else if (edge == 2) y0++; else y1--;
            }
            if (rangeFactor > 0 && rangeFactor != 1)
            {
                int wx = (int)Math.Ceiling((x1 - x0 + 1) * (rangeFactor - 1) / 2), wy = (int)Math.Ceiling((y1 - y0 + 1) * (rangeFactor - 1) / 2);
                x0 = Math.Max(0, x0 - wx); x1 = Math.Min(nx - 1, x1 + wx);
                if (ny > 1) { y0 = Math.Max(0, y0 - wy); y1 = Math.Min(ny - 1, y1 + wy); }
            }
            return SubField(x0, x1, y0, y1);
        }

        internal ComplexAmplitude SubField(int x0, int x1, int y0, int y1)
        {
            int mx = x1 - x0 + 1, my = y1 - y0 + 1;
            ComplexAmplitude r = new ComplexAmplitude(this);
            Func<ComplexField, ComplexField> cut = c =>
            {
                if (c == null) return null;
                ComplexField n = new ComplexField(new Vector(mx, my), c.IsComplex, c.Precision);
                for (int y = 0; y < my; y++) for (int x = 0; x < mx; x++) n[x, y] = c[x + x0, y + y0];
                return n;
            };
            r._fx = cut(_fx);
            r._fy = cut(_fy);
            // keep the physical position of every kept sample
            r._shift = new VectorD(X(x0 + mx / 2), _fx._ny > 1 ? Y(y0 + my / 2) : _shift.Y);
            return r;
        }

        public void Save(string fileName)
        {
            using (Stream s = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                new BinaryFormatter().Serialize(s, this);
        }

        public static ComplexAmplitude Load(string fileName)
        {
            using (Stream s = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                return (ComplexAmplitude)new BinaryFormatter().Deserialize(s);
        }

        internal static ComplexAmplitude Combine(ComplexAmplitude a, ComplexAmplitude b, Func<ComplexField, ComplexField, ComplexField> f)
        {
            ComplexAmplitude r = new ComplexAmplitude(a);
            if (a.IsLocallyPolarized || b.IsLocallyPolarized || a._jones.X != b._jones.X || a._jones.Y != b._jones.Y)
            {
                r._fx = f(a.FieldX, b.FieldX);
                r._fy = f(a.FieldY, b.FieldY);
                r._jones = new VectorC(Complex.One, Complex.Zero);
            }
            else
                r._fx = f(a._fx, b._fx);
            return r;
        }

        public static ComplexAmplitude operator +(ComplexAmplitude a, ComplexAmplitude b) { return Combine(a, b, (u, v) => u + v); }

        public static ComplexAmplitude operator *(double d, ComplexAmplitude a)
        {
            ComplexAmplitude r = new ComplexAmplitude(a);
            r.ForEachComponent(c => { for (int i = 0; i < c._v.Length; i++) c._v[i] *= d; });
            return r;
        }

        #endregion
    }
}
