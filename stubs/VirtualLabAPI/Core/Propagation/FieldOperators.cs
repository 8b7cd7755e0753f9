// Stand-in for the host program's interface and rotation operators on fields (VirtualLabAPI.Core.Propagation): the
// rigorous plane interface operator (s/p Fresnel matrices applied to every plane wave of the spectrum), and the
// rotation of a field to a tilted plane by geometrical optics (samples traced along their local direction) or by
// tilting the plane-wave spectrum.
using System;
using VirtualLabAPI.Core.Coating;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.SupportFunctions;

namespace VirtualLabAPI.Core.Propagation
{
    /// <summary>Which terms the phase derivatives of geometrical-optics operators keep.</summary>
    public enum PhaseDerivativeApproximationLevel
    {
        SecondDerivatives
    }

    public static class RigorousPlaneInterfaceOperator
    {
        /// <summary>
        /// Every plane wave of the field's spectrum is multiplied by the transverse Fresnel matrix (transmission or reflection)
        /// of the (coated) plane interface between the field's embedding medium and <paramref name="mediumAfterInterface"/>. The
        /// transmitted field is embedded in the medium after, the reflected one stays in the medium before.
        /// </summary>
        public static ComplexAmplitude PlaneInterfaceOperation(ComplexAmplitude field, HomogeneousMedium mediumAfterInterface, CoatingBase coating,
            CoatingOrientation coatingOrientation, bool returnTransmittedField, double accuracyFactor)
        {
            return Transformations.ApplyInSpectralDomain(field, a =>
            {
                Complex n1 = a.EmbeddingMedium.GetComplexRefractiveIndex(a.Wavelength), n2 = mediumAfterInterface.GetComplexRefractiveIndex(a.Wavelength);
                Vector np = a.SamplingPoints;
                ComplexField ex = a.FieldX, ey = a.FieldY, tx = new ComplexField(np), ty = new ComplexField(np);
                for (int j = 0; j < np.Y; j++)
                    for (int i = 0; i < np.X; i++)
                    {
                        VectorD kt = new VectorD(2 * Math.PI * a.X(i), np.Y > 1 ? 2 * Math.PI * a.Y(j) : 0);
                        InterfaceInteractionSupportFunctions.CalculateFresnelCoefficients2x2Matrix_BoundaryOperator(kt, coating,
                            coatingOrientation == CoatingOrientation.Front, n1, n2, a.Wavelength, out Matrix2x2C t, out Matrix2x2C r);
                        VectorC e = (returnTransmittedField ? t : r) * new VectorC(ex[i, j], ey[i, j]);
                        tx[i, j] = e.X;
                        ty[i, j] = e.Y;
                    }
                ComplexAmplitude result = new ComplexAmplitude(tx, ty)
                {
                    SamplingDistance = a.SamplingDistance,
                    Wavelength = a.Wavelength,
                    EmbeddingMedium = returnTransmittedField ? mediumAfterInterface : a.EmbeddingMedium
                };
                result._spectral = a._spectral;
                return result;
            });
        }
    }

    /// <summary>Base of the operators that rotate a field to a tilted plane (through the origin, normal of the target plane).</summary>
    public abstract class RotationOperatorBase
    {
        /// <summary>The rotated field; with extractLinearPhaseBeforeRotation and not sampleLinearPhaseAfterRotation its linear phase is made analytic.</summary>
        public ComplexAmplitude Rotate(ComplexAmplitude field, OrientedPlane targetPlane, bool extractLinearPhaseBeforeRotation, bool sampleLinearPhaseAfterRotation)
        {
            ComplexAmplitude a = new ComplexAmplitude(field);
            ComplexAmplitudeInterpolation.SampleLinearPhase(a);
            Quaternion q = CoordinateSystemBaseVectors.GetDefinedSystemBaseForZVector(targetPlane.Normal).Quaternion;
            Vector3D u = q * Vector3D.UnitVectorX, v = q * Vector3D.UnitVectorY;
            bool twoD = a.SamplingPoints.Y > 1;
            // sampling of the tilted plane: the input sampling projected onto it
            VectorD d = new VectorD(a.SamplingDistance.X / Math.Max(0.05, Math.Abs(u.X)), twoD ? a.SamplingDistance.Y / Math.Max(0.05, Math.Abs(v.Y)) : a.SamplingDistance.Y);
            ComplexAmplitude result = rotate(a, q, d);
            if (extractLinearPhaseBeforeRotation && !sampleLinearPhaseAfterRotation && result.IsSpatial)
                result = ComplexAmplitudeOperations.OptimizeSamplingByRemovingLinearPhase(result, InterpolationMethod.Linear);
            return result;
        }

        /// <summary>The field on the plane with base (q·x, q·y) sampled with distance d (spatial input, linear phase sampled).</summary>
        protected abstract ComplexAmplitude rotate(ComplexAmplitude field, Quaternion rotation, VectorD samplingDistance);

        protected static ComplexAmplitude newField(ComplexAmplitude like, Vector points, VectorD samplingDistance)
        {
            ComplexAmplitude r = new ComplexAmplitude(new ComplexField(points), new ComplexField(points))
            {
                SamplingDistance = samplingDistance,
                Wavelength = like.Wavelength,
                EmbeddingMedium = like.EmbeddingMedium
            };
            return r;
        }
    }

    /// <summary>
    /// Geometrical-optics rotation: the value at a point q of the tilted plane is the input value where the ray through q,
    /// along the local direction of the input (phase gradient), meets z = 0, times exp(i·k·q_z/d_z).
    /// </summary>
    public class GeneralGeometricalOpticsTiltOperator : RotationOperatorBase
    {
        public double OversamplingFactor { get; set; } = 1;
        public double AccuracyFactor_Tubes { get; set; } = 1;
        public double FieldSizeFactor { get; set; } = 1;
        public bool AutomaticMode_Tubes { get; set; }
        public bool AutomaticMode_Sampling { get; set; }
        public PhaseDerivativeApproximationLevel PhaseDerivativeApproximationLevel { get; set; }
        public int Degree_PolynomialPhaseFit { get; set; } = 6;

        protected override ComplexAmplitude rotate(ComplexAmplitude a, Quaternion rotation, VectorD samplingDistance)
        {
            Vector np = a.SamplingPoints;
            bool twoD = np.Y > 1;
            double os = Math.Max(OversamplingFactor, 1e-3), size = Math.Max(FieldSizeFactor, 1e-3);
            Vector nOut = new Vector(Math.Max(1, (int)Math.Round(np.X * os * size)), twoD ? Math.Max(1, (int)Math.Round(np.Y * os * size)) : 1);
            VectorD d = new VectorD(samplingDistance.X / os, twoD ? samplingDistance.Y / os : samplingDistance.Y);
            ComplexAmplitude r = newField(a, nOut, d);
            Vector3D u = rotation * Vector3D.UnitVectorX, v = rotation * Vector3D.UnitVectorY;
            double k = 2 * Math.PI * a.RefractiveIndex / a.Wavelength;
            ComplexField ex = a.FieldX, ey = a.FieldY;
            for (int j = 0; j < nOut.Y; j++)
                for (int i = 0; i < nOut.X; i++)
                {
                    Vector3D q = r.X(i) * u + (twoD ? r.Y(j) : 0) * v;
                    VectorD idx = a.IndexOf(new VectorD(q.X, twoD ? q.Y : 0));
                    int ii = Math.Max(1, Math.Min(np.X - 2, (int)Math.Round(idx.X))), jj = twoD ? Math.Max(1, Math.Min(np.Y - 2, (int)Math.Round(idx.Y))) : 0;
                    ComplexField c = ex[ii, jj].Norm() >= ey[ii, jj].Norm() ? ex : ey;
                    double kx = np.X > 2 ? (c[ii + 1, jj] * c[ii - 1, jj].Conjugate).Arg() / (2 * a.SamplingDistance.X) : 0;
                    double ky = twoD ? (c[ii, jj + 1] * c[ii, jj - 1].Conjugate).Arg() / (2 * a.SamplingDistance.Y) : 0;
                    double kz = Math.Sqrt(Math.Max(1e-12 * k * k, k * k - kx * kx - ky * ky));
                    Vector3D dir = new Vector3D(kx / k, ky / k, kz / k);
                    double t = q.Z / dir.Z;
                    Vector3D p = q - t * dir;
                    Complex phase = Complex.Polar(1, k * t);
                    r._fx[i, j] = ComplexAmplitudeInterpolation.ValueAt(a, ex, p.X, twoD ? p.Y : a.Y(0)) * phase;
                    r._fy[i, j] = ComplexAmplitudeInterpolation.ValueAt(a, ey, p.X, twoD ? p.Y : a.Y(0)) * phase;
                }
            return r;
        }
    }

    /// <summary>
    /// Physical-optics rotation by a spectral tilt: every plane wave K = 2π(ν, ν_z) of the input spectrum is expressed in the
    /// base of the tilted plane; the tilted spectrum is Û(ν(ν'))·|ν_z/ν'_w| on the grid of the output sampling.
    /// </summary>
    public class RotationToTiltedPlaneBySpectralTiltOperator : RotationOperatorBase
    {
        /// <summary>Factor on the number of sampling points of the result.</summary>
        public double AccuracyFactor { get; set; } = 1;

        protected override ComplexAmplitude rotate(ComplexAmplitude a, Quaternion rotation, VectorD samplingDistance)
        {
            Vector np = a.SamplingPoints;
            bool twoD = np.Y > 1;
            double size = Math.Max(AccuracyFactor, 1e-3);
            Vector nOut = new Vector(Math.Max(2, (int)Math.Round(np.X * size)), twoD ? Math.Max(2, (int)Math.Round(np.Y * size)) : 1);
            ComplexAmplitude s = new ComplexAmplitude(a);
            s._shift = new VectorD(0, 0);
            Transformations.Fourier_Physical(s);
            Vector3D u = rotation * Vector3D.UnitVectorX, v = rotation * Vector3D.UnitVectorY, w = rotation * Vector3D.UnitVectorZ;
            double nu0 = a.RefractiveIndex / a.Wavelength;
            ComplexAmplitude r = newField(a, nOut, new VectorD(1 / (nOut.X * samplingDistance.X), twoD ? 1 / (nOut.Y * samplingDistance.Y) : samplingDistance.Y));
            r._spectral = true;
            ComplexField sx = s.FieldX, sy = s.FieldY;
            for (int j = 0; j < nOut.Y; j++)
                for (int i = 0; i < nOut.X; i++)
                {
                    double nuU = r.X(i), nuV = twoD ? r.Y(j) : 0, w2 = nu0 * nu0 - nuU * nuU - nuV * nuV;
                    if (w2 <= 0) continue;
                    Vector3D K = nuU * u + nuV * v + Math.Sqrt(w2) * w;
                    if (K.Z <= 0) continue;
                    double jacobian = K.Z / Math.Sqrt(w2);
                    r._fx[i, j] = ComplexAmplitudeInterpolation.ValueAt(s, sx, K.X, twoD ? K.Y : s.Y(0)) * jacobian;
                    r._fy[i, j] = ComplexAmplitudeInterpolation.ValueAt(s, sy, K.X, twoD ? K.Y : s.Y(0)) * jacobian;
                }
            Transformations.InverseFourier_Physical(r);
            return r;
        }
    }
}
