// Stand-in for the host program's direction conversions (VirtualLabAPI.Core.SupportFunctions):
// unit direction vectors from cartesian angles, and sphere angles from a direction.
using System;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.Core.SupportFunctions
{
    public static class DirectionConversion
    {
        /// <summary>
        /// Unit vector of the direction with the cartesian angles alpha (in the x-z plane) and beta
        /// (in the y-z plane): it is parallel to (tan alpha, tan beta, 1).
        /// </summary>
        public static void UnitVectorFromCartesianAngles(double alpha, double beta, out Vector3D unitVector)
        {
            double x = Math.Tan(alpha), y = Math.Tan(beta);
            double length = Math.Sqrt(x * x + y * y + 1);
            unitVector = new Vector3D(x / length, y / length, 1 / length);
        }

        /// <summary>
        /// The same for callers that pass the vector by ref. The unused last parameter only makes
        /// this signature differ from the out form (C# can't overload on ref/out alone).
        /// </summary>
        public static void UnitVectorFromCartesianAngles(double alpha, double beta, ref Vector3D unitVector, bool byRef = true)
        {
            UnitVectorFromCartesianAngles(alpha, beta, out unitVector);
        }

        /// <summary>Polar angle theta (from +z) and azimuth phi (from +x) of a direction.</summary>
        public static void SphereAnglesFromVector(Vector3D direction, ref double theta, ref double phi)
        {
            theta = Math.Acos(direction.Z / direction.Abs());
            phi = Math.Atan2(direction.Y, direction.X);
        }
    }
}
