// Stands in for the host API's rotation quaternion VirtualLabAPI.Core.Numerics.Quaternion.
using System;

namespace VirtualLabAPI.Core.Numerics
{
    /// <summary>A unit quaternion W + X i + Y j + Z k describing a rotation.</summary>
    [Serializable]
    public struct Quaternion
    {
        public double W;
        public double X;
        public double Y;
        public double Z;

        public Quaternion(double w, double x, double y, double z) { W = w; X = x; Y = y; Z = z; }

        /// <summary>The rotation by the angle (radians, counter-clockwise) about the axis.</summary>
        public Quaternion(Vector3D axis, double angle)
        {
            double length = axis.Abs();
            double s = length == 0 ? 0 : Math.Sin(angle / 2) / length;
            W = Math.Cos(angle / 2);
            X = axis.X * s;
            Y = axis.Y * s;
            Z = axis.Z * s;
        }

        public static Quaternion Identity => new Quaternion(1, 0, 0, 0);

        /// <summary>The inverse rotation.</summary>
        public Quaternion Conjugate => new Quaternion(W, -X, -Y, -Z);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z,
            a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
            a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
            a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W);

        /// <summary>Rotates the vector.</summary>
        public static Vector3D operator *(Quaternion q, Vector3D v)
        {
            Quaternion r = q * new Quaternion(0, v.X, v.Y, v.Z) * q.Conjugate;
            return new Vector3D(r.X, r.Y, r.Z);
        }

        public override string ToString() => "(" + W + "; " + X + "; " + Y + "; " + Z + ")";
    }
}
