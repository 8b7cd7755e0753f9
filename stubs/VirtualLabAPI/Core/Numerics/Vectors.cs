// Stands in for the host API's vector types (VectorD, Vector3D, VectorC, Vector3C, VectorB, Vector) in VirtualLabAPI.Core.Numerics.
using System;

namespace VirtualLabAPI.Core.Numerics
{
    /// <summary>Two integers (sampling points, indices); a class, callers use null for "none".</summary>
    [Serializable]
    public class Vector
    {
        public int X;
        public int Y;
        public Vector() { }
        public Vector(int x, int y) { X = x; Y = y; }
        public static bool operator ==(Vector a, Vector b) => ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a.X == b.X && a.Y == b.Y);
        public static bool operator !=(Vector a, Vector b) => !(a == b);
        public static implicit operator VectorD(Vector v) => new VectorD(v.X, v.Y);
        public override bool Equals(object obj) => obj is Vector v && this == v;
        public override int GetHashCode() => X * 397 ^ Y;
        public override string ToString() => "(" + X + "; " + Y + ")";
    }

    /// <summary>Two booleans.</summary>
    [Serializable]
    public struct VectorB
    {
        public bool X;
        public bool Y;
        public VectorB(bool x, bool y) { X = x; Y = y; }
        public override string ToString() => "(" + X + "; " + Y + ")";
    }

    /// <summary>Two doubles.</summary>
    [Serializable]
    public struct VectorD
    {
        public double X;
        public double Y;
        public VectorD(double x, double y) { X = x; Y = y; }

        public bool IsUndefined => double.IsNaN(X) || double.IsNaN(Y);

        /// <summary>Squared length.</summary>
        public double Norm() => X * X + Y * Y;
        public double Abs() => Math.Sqrt(X * X + Y * Y);

        public static VectorD operator +(VectorD a, VectorD b) => new VectorD(a.X + b.X, a.Y + b.Y);
        public static VectorD operator -(VectorD a, VectorD b) => new VectorD(a.X - b.X, a.Y - b.Y);
        public static VectorD operator *(VectorD a, double d) => new VectorD(a.X * d, a.Y * d);
        public static VectorD operator *(double d, VectorD a) => new VectorD(a.X * d, a.Y * d);
        /// <summary>Component-wise product (e.g. (-0.5, -0.5) * extension).</summary>
        public static VectorD operator *(VectorD a, VectorD b) => new VectorD(a.X * b.X, a.Y * b.Y);
        public static VectorD operator /(VectorD a, VectorD b) => new VectorD(a.X / b.X, a.Y / b.Y);
        public static VectorD operator /(VectorD a, double d) => new VectorD(a.X / d, a.Y / d);
        public static bool operator ==(VectorD a, VectorD b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(VectorD a, VectorD b) => !(a == b);

        public override bool Equals(object obj) => obj is VectorD v && this == v;
        public override int GetHashCode() => X.GetHashCode() * 397 ^ Y.GetHashCode();
        public override string ToString() => "(" + X + "; " + Y + ")";
    }

    /// <summary>Three doubles.</summary>
    [Serializable]
    public struct Vector3D
    {
        public double X;
        public double Y;
        public double Z;
        public Vector3D(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static readonly Vector3D UnitVectorX = new Vector3D(1, 0, 0);
        public static readonly Vector3D UnitVectorY = new Vector3D(0, 1, 0);
        public static readonly Vector3D UnitVectorZ = new Vector3D(0, 0, 1);
        public static readonly Vector3D UndefinedVector = new Vector3D(double.NaN, double.NaN, double.NaN);

        public double Norm() => X * X + Y * Y + Z * Z;
        public double Abs() => Math.Sqrt(Norm());
        public bool IsUndefined => double.IsNaN(X) || double.IsNaN(Y) || double.IsNaN(Z);
        public VectorD XY => new VectorD(X, Y);
        /// <summary>Normalizes this vector in place (callers use it as a statement) and returns it.</summary>
        public Vector3D Normalize() { double a = Abs(); X /= a; Y /= a; Z /= a; return this; }
        public Vector3D Normalized { get { Vector3D c = this; return c.Normalize(); } }
        public static double DotProduct(Vector3D a, Vector3D b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static Vector3D CrossProduct(Vector3D a, Vector3D b) =>
            new Vector3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        public static Vector3D operator +(Vector3D a, Vector3D b) => new Vector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3D operator -(Vector3D a, Vector3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3D operator -(Vector3D a) => new Vector3D(-a.X, -a.Y, -a.Z);
        public static Vector3D operator *(Vector3D a, double d) => new Vector3D(a.X * d, a.Y * d, a.Z * d);
        public static Vector3D operator *(double d, Vector3D a) => new Vector3D(a.X * d, a.Y * d, a.Z * d);
        public static double operator *(Vector3D a, Vector3D b) => DotProduct(a, b);
        public static Vector3D operator /(Vector3D a, double d) => new Vector3D(a.X / d, a.Y / d, a.Z / d);
        public static bool operator ==(Vector3D a, Vector3D b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Vector3D a, Vector3D b) => !(a == b);

        public override bool Equals(object obj) => obj is Vector3D v && this == v;
        public override int GetHashCode() => (X.GetHashCode() * 397 ^ Y.GetHashCode()) * 397 ^ Z.GetHashCode();
        public override string ToString() => "(" + X + "; " + Y + "; " + Z + ")";
    }

    /// <summary>Two complex numbers (e.g. a Jones vector).</summary>
    [Serializable]
    public struct VectorC
    {
        public Complex X;
        public Complex Y;
        public VectorC(Complex x, Complex y) { X = x; Y = y; }
        /// <summary>Squared length.</summary>
        public double Norm() => X.Norm() + Y.Norm();
        public static VectorC operator *(VectorC a, Complex c) => new VectorC(a.X * c, a.Y * c);
        public static VectorC operator *(VectorC a, double c) => new VectorC(a.X * c, a.Y * c);
        public override string ToString() => "(" + X + "; " + Y + ")";
    }

    /// <summary>Three complex numbers (e.g. an electric field vector).</summary>
    [Serializable]
    public struct Vector3C
    {
        public Complex X;
        public Complex Y;
        public Complex Z;
        public Vector3C(Complex x, Complex y, Complex z) { X = x; Y = y; Z = z; }
        /// <summary>Squared length.</summary>
        public double Norm() => X.Norm() + Y.Norm() + Z.Norm();
        public Vector3D Re => new Vector3D(X.Re, Y.Re, Z.Re);
        public static Vector3C operator *(Vector3C a, Complex c) => new Vector3C(a.X * c, a.Y * c, a.Z * c);
        public static Vector3C operator *(Vector3C a, double c) => new Vector3C(a.X * c, a.Y * c, a.Z * c);
        public override string ToString() => "(" + X + "; " + Y + "; " + Z + ")";
    }
}
