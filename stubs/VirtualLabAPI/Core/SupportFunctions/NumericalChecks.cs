// Stand-in for the host program's numerical support (VirtualLabAPI.Core.SupportFunctions): tolerant comparisons
// and the coordinate system base with a given z axis.
using System;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.Core.SupportFunctions
{
    public static partial class NumericalChecks
    {
        /// <summary>True if the vectors differ by more than 1e-12 in any component.</summary>
        public static bool AreInequal(Vector3D a, Vector3D b)
        {
            return Math.Abs(a.X - b.X) > 1e-12 || Math.Abs(a.Y - b.Y) > 1e-12 || Math.Abs(a.Z - b.Z) > 1e-12;
        }
    }

    /// <summary>A right-handed base; Quaternion rotates the standard base onto it.</summary>
    public class CoordinateSystemBaseVectors
    {
        public CoordinateSystemBaseVectors(Quaternion quaternion) { Quaternion = quaternion; }

        public Quaternion Quaternion { get; }

        /// <summary>The base reached by the shortest rotation that turns the z axis onto <paramref name="zVector"/>.</summary>
        public static CoordinateSystemBaseVectors GetDefinedSystemBaseForZVector(Vector3D zVector)
        {
            zVector.Normalize();
            Vector3D axis = Vector3D.CrossProduct(Vector3D.UnitVectorZ, zVector);
            double angle = Math.Acos(Math.Max(-1, Math.Min(1, zVector.Z)));
            if (axis.Abs() < 1e-15)
                axis = Vector3D.UnitVectorX;
            return new CoordinateSystemBaseVectors(new Quaternion(axis, angle));
        }
    }
}
