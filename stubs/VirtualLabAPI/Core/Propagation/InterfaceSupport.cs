// Stand-in for the host program's plane-wave and interface support (VirtualLabAPI.Core.Propagation):
// reflection/refraction directions (vector Snell law), s/p Fresnel coefficients of a coated interface by the
// characteristic-matrix method, change of coordinate system of transverse field matrices, and the search
// of a ray's intersection with a profile height interface.
using System;
using VirtualLabAPI.Core.Coating;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.Core.Propagation
{
    public static class PlaneWavePropagationSupport
    {
        /// <summary>Mirror image of the (unit) direction at the plane of the normal: d − 2(d·n)n.</summary>
        public static Vector3D CalculateReflectedPlaneWaveDirection(Vector3D direction, Vector3D normal)
        {
            normal.Normalize();
            return direction - 2 * (direction * normal) * normal;
        }

        /// <summary>
        /// Refracted (unit) direction by the vector form of Snell's law with the real parts of the indices.
        /// Beyond the critical angle <paramref name="isTotalReflection"/> is true and the reflected direction is returned.
        /// </summary>
        public static Vector3D CalculateRefractedPlaneWaveDirection(Vector3D direction, Vector3D normal, Complex refractiveIndexBefore,
                                                                    Complex refractiveIndexAfter, out bool isTotalReflection)
        {
            normal.Normalize();
            double cosI = direction * normal;
            Vector3D n = cosI < 0 ? -normal : normal; // normal along the propagation
            cosI = Math.Abs(cosI);
            double mu = refractiveIndexBefore.Re / refractiveIndexAfter.Re;
            double sin2T = mu * mu * (1 - cosI * cosI);
            isTotalReflection = sin2T > 1;
            if (isTotalReflection)
                return CalculateReflectedPlaneWaveDirection(direction, normal);
            return (mu * direction + (Math.Sqrt(1 - sin2T) - mu * cosI) * n).Normalize();
        }
    }

    public static class InterfaceInteractionSupportFunctions
    {
        /// <summary>
        /// Transverse-field (Ex, Ey) transmission and reflection matrices of a plane wave with tangential wave vector
        /// <paramref name="tangentialWaveVector"/> at the (coated) interface between n1 and n2, in the local system whose z
        /// axis is the interface normal. The s and p parts come from the characteristic matrix of the films (none: the
        /// Fresnel formulas); <paramref name="thicknessFactor"/> scales the film thicknesses.
        /// </summary>
        public static void CalculateFresnelCoefficients2x2Matrix_BoundaryOperator(VectorD tangentialWaveVector, CoatingBase coating,
            bool coatingIsInFront, Complex refractiveIndexBefore, Complex refractiveIndexAfter, double wavelength,
            out Matrix2x2C transmission, out Matrix2x2C reflection, double thicknessFactor = 1)
        {
            double k0 = 2 * Math.PI / wavelength;
            double q = tangentialWaveVector.Norm();
            var layers = new System.Collections.Generic.List<CoatingLayer>();
            if (coating is StandardCoating standardCoating)
            {
                layers.AddRange(standardCoating.Layers);
                if (!coatingIsInFront)
                    layers.Reverse();
            }
            Complex[] ts = new Complex[2], rs = new Complex[2];
            for (int pol = 0; pol < 2; pol++) // 0: s, 1: p
            {
                Func<Complex, Complex> eta = n =>
                {
                    Complex kz = Kz(n, k0, q);
                    return pol == 0 ? kz / k0 : n * n * k0 / kz;
                };
                Complex m11 = 1, m12 = 0, m21 = 0, m22 = 1;
                foreach (CoatingLayer layer in layers)
                {
                    Complex n = layer.Medium.GetComplexRefractiveIndex(wavelength);
                    Complex delta = Kz(n, k0, q) * (layer.Thickness * thicknessFactor);
                    Complex c = Complex.Cos(delta), s = Complex.Sin(delta), e = eta(n);
                    Complex a11 = c, a12 = -new Complex(0, 1) * s / e, a21 = -new Complex(0, 1) * e * s, a22 = c;
                    Complex b11 = m11 * a11 + m12 * a21, b12 = m11 * a12 + m12 * a22;
                    Complex b21 = m21 * a11 + m22 * a21, b22 = m21 * a12 + m22 * a22;
                    m11 = b11; m12 = b12; m21 = b21; m22 = b22;
                }
                Complex e1 = eta(refractiveIndexBefore), e2 = eta(refractiveIndexAfter);
                Complex denominator = e1 * m11 + e1 * e2 * m12 + m21 + e2 * m22;
                rs[pol] = (e1 * m11 + e1 * e2 * m12 - m21 - e2 * m22) / denominator;
                ts[pol] = 2 * e1 / denominator;
            }
            transmission = sAndPToTransverse(tangentialWaveVector, ts[0], ts[1]);
            reflection = sAndPToTransverse(tangentialWaveVector, rs[0], rs[1]);
        }

        /// <summary>z component of the wave vector in a medium (imaginary part ≥ 0 for evanescent waves).</summary>
        internal static Complex Kz(Complex n, double k0, double tangentialNormSquared)
        {
            Complex kz = Complex.Sqrt(n * n * (k0 * k0) - tangentialNormSquared);
            return kz.Im < 0 ? -kz : kz;
        }

        /// <summary>a_s·ŝŝᵀ + a_p·p̂p̂ᵀ with p̂ along the tangential wave vector and ŝ normal to it.</summary>
        static Matrix2x2C sAndPToTransverse(VectorD kt, Complex aS, Complex aP)
        {
            double l = kt.Abs();
            double px = l > 0 ? kt.X / l : 1, py = l > 0 ? kt.Y / l : 0;
            double sx = -py, sy = px;
            return new Matrix2x2C(aS * (sx * sx) + aP * (px * px), aS * (sx * sy) + aP * (px * py),
                                  aS * (sx * sy) + aP * (px * py), aS * (sy * sy) + aP * (py * py));
        }
    }

    public static partial class RayTracingSupportFunction
    {
        /// <summary>The full field vector of a plane wave from its transverse part: Ez = −(dx·Ex + dy·Ey)/dz.</summary>
        public static Vector3C Calculate3DFieldVectorFrom2D(Complex ex, Complex ey, Vector3D direction)
        {
            return new Vector3C(ex, ey, -(direction.X * ex + direction.Y * ey) / direction.Z);
        }

        /// <summary>
        /// The matrix that maps the transverse field of a plane wave with direction <paramref name="direction"/> (given in the
        /// source system) into the transverse field in the system reached by <paramref name="rotation"/>, times <paramref name="matrix"/>.
        /// </summary>
        public static Matrix2x2C CalculateFieldScalingMatrixIntoOtherCS(Matrix2x2C matrix, Vector3D direction, Quaternion rotation)
        {
            Vector3D ex = rotation * new Vector3D(1, 0, -direction.X / direction.Z);
            Vector3D ey = rotation * new Vector3D(0, 1, -direction.Y / direction.Z);
            return new Matrix2x2C(ex.X, ey.X, ex.Y, ey.Y) * matrix;
        }
    }

    /// <summary>How an intersection is searched.</summary>
    public enum IntersectionSearchMode
    {
        Vectorized
    }

    /// <summary>Finds where a ray meets a profile height interface z = h(x, y).</summary>
    public class IntersectionSearchWrapper
    {
        readonly ProfileHeightInterface _surface;

        public IntersectionSearchWrapper(ProfileHeightInterface surface, IntersectionSearchMode mode) { _surface = surface; }

        /// <summary>
        /// Solves z(t) = h(x(t), y(t)) for the ray p + t·d (t ≥ 0): fixed-point iteration from the plane z = h(p), then a
        /// bisection of the first sign change along the ray when the iteration does not settle.
        /// </summary>
        public bool EvaluateIntersection(Vector3D position, Vector3D direction, out Vector3D intersection)
        {
            intersection = Vector3D.UndefinedVector;
            Func<double, double> f = t => position.Z + t * direction.Z - _surface.ProfileHeight(new VectorD(position.X + t * direction.X, position.Y + t * direction.Y));
            if (direction.Z == 0)
                return false;
            double tc = 0;
            for (int i = 0; i < 100; i++)
            {
                double next = (_surface.ProfileHeight(new VectorD(position.X + tc * direction.X, position.Y + tc * direction.Y)) - position.Z) / direction.Z;
                if (Math.Abs(next - tc) < 1e-15 * (1 + Math.Abs(tc)) || Math.Abs(f(next)) < 1e-15)
                {
                    tc = next;
                    break;
                }
                tc = next;
            }
            if (tc < 0 || Math.Abs(f(tc)) > 1e-12)
            {
                // bisection on the first sign change along the ray
                double reach = 2 * Math.Abs(f(0) / direction.Z) + 1e-6, step = reach / 1000, t0 = 0, f0 = f(0);
                bool found = false;
                for (double t1 = step; t1 <= reach && !found; t1 += step)
                {
                    double f1 = f(t1);
                    if (Math.Sign(f1) != Math.Sign(f0))
                    {
                        for (int i = 0; i < 100; i++)
                        {
                            double tm = (t0 + t1) / 2;
                            if (Math.Sign(f(tm)) == Math.Sign(f0)) t0 = tm; else t1 = tm;
                        }
                        tc = (t0 + t1) / 2;
                        found = true;
                    }
                    else t0 = t1;
                }
                if (!found)
                    return false;
            }
            intersection = position + tc * direction;
            return true;
        }
    }
}
