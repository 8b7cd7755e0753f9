using VirtualLabAPI.Core.Numerics;

namespace VirtualLab.Programming
{
    /// <summary>
    /// Simplifications for Open Source Programming in VirtualLab Fusion.
    /// </summary>
    public static class VL_Math
    {
        #region Geometry

        /// <summary>
        /// Determines the distance of two points
        /// </summary>
        /// <param name="position1">First position</param>
        /// <param name="position2">Second position</param>
        /// <returns>Distance</returns>
        public static double PointToPointDistance(Vector3D position1, Vector3D position2)
        {
            // Both vectors are wrapped in Position with no reference provider, so they are taken
            // in the same coordinate frame.
            return AnalyticalGeometryOfSpace.PointToPointDistance(position1: new Position(position: position1), position2: new Position(position: position2));
        }

        /// <summary>
        /// Determines the distance of two points
        /// </summary>
        /// <param name="position1">First position</param>
        /// <param name="position2">Second position</param>
        /// <returns>Distance</returns>
        public static double PointToPointDistance(Position position1, Position position2)
        {
            return AnalyticalGeometryOfSpace.PointToPointDistance(position1: position1, position2: position2);
        }

        /// <summary>
        /// Determines the distance of a point to a plane
        /// </summary>
        /// <param name="point">Point</param>
        /// <param name="plane">Plane</param>
        /// <returns>Distance</returns>
        public static double PointToPlaneDistance(Vector3D point, OrientedPlane plane)
        {
            // The point is given the plane's positioning reference, so the vector is read in the
            // plane's own coordinate frame rather than in a global one.
            return AnalyticalGeometryOfSpace.PointToPlaneDistance(position: new Position(position: point, positioningReferenceProvider: plane.Position.PositioningReferenceProvider, positioningReferenceKey: plane.Position.PositioningReferenceKey), plane: plane);
        }

        /// <summary>
        /// Determines the distance of a point to a plane
        /// </summary>
        /// <param name="position">Point</param>
        /// <param name="plane">Plane</param>
        /// <returns>Distance</returns>
        public static double PointToPlaneDistance(Position position, OrientedPlane plane)
        {
            return AnalyticalGeometryOfSpace.PointToPlaneDistance(position: position, plane: plane);
        }

        /// <summary>
        /// Determines the distance of a point to a straight line.
        /// </summary>
        /// <param name="point">Origin of the point</param>
        /// <param name="line">Straight line</param>
        /// <param name="nearestPoint">Nearest point of the straight line communicated by reference</param>
        public static double PointToLineDistance(Vector3D point, PositionedLine line, out Position nearestPoint)
        {
            // The point takes over the line's positioning reference, so the vector must be
            // expressed in the line's coordinate frame.
            return AnalyticalGeometryOfSpace.PointToLineDistance(position: new Position(position: point, positioningReferenceProvider: line.PositioningReferenceProvider, positioningReferenceKey: line.PositioningReferenceKey), line: line, nearestPoint: out nearestPoint);
        }

        /// <summary>
        /// Determines the distance of a point to a straight line.
        /// </summary>
        /// <param name="position">Position of the point</param>
        /// <param name="line">Straight line</param>
        /// <param name="nearestPoint">Nearest point of the straight line communicated by reference</param>
        public static double PointToLineDistance(Position position, PositionedLine line, out Position nearestPoint)
        {
            return AnalyticalGeometryOfSpace.PointToLineDistance(position: position, line: line, nearestPoint: out nearestPoint);
        }

        /// <summary>
        /// Determines intersection of a line and a plane. 
        /// This method only calculates an intersection of the infinite line with the infinite plane.
        /// when the nearest intersection of the line and the plane should be computed, 
        /// finite bounds of the line segment and the plane need to be checked afterwards
        /// (e.g. with <see cref="VirtualLabAPI.Core.Numerics.AnalyticalGeometryOfSpace.IsPlaneInterceptInBounds"/>).
        /// </summary>
        /// <param name="line">Line</param>
        /// <param name="plane">Plane</param>
        /// <param name="relation">Position relation of both geometrical objects</param>
        public static Position IntersectionLineAndPlane(PositionedLine line, OrientedPlane plane, out PositionRelationOfGeometricalObjects relation)
        {
            // The returned position is only meaningful for the relation reported in the out
            // parameter; check relation before using it, for example when line and plane are
            // parallel.
            return AnalyticalGeometryOfSpace.IntersectionLineAndPlane(line: line, plane: plane, relation: out relation);
        }
        #endregion

        #region Complex

        /// <summary>
        /// Acos (inverse cosine)
        /// </summary>
        /// <param name="complex">Value</param>
        /// <returns>Acos(value)</returns>
        public static VirtualLabAPI.Core.Numerics.Complex Acos(this VirtualLabAPI.Core.Numerics.Complex complex)
        {
            // The value is converted to System.Numerics.Complex because that type provides Acos;
            // real and imaginary parts are copied field by field.
            System.Numerics.Complex value = new System.Numerics.Complex(complex.Re, complex.Im);
            // Acos is defined for all complex inputs, so arguments with magnitude above 1, such as
            // 2, give a complex result instead of NaN.
            value = System.Numerics.Complex.Acos(value);
            return new VirtualLabAPI.Core.Numerics.Complex(value.Real, value.Imaginary);
        }

        /// <summary>
        /// Asin (inverse sine)
        /// </summary>
        /// <param name="complex">Value</param>
        /// <returns>Asin(value)</returns>
        public static VirtualLabAPI.Core.Numerics.Complex Asin(this VirtualLabAPI.Core.Numerics.Complex complex)
        {
            System.Numerics.Complex value = new System.Numerics.Complex(complex.Re, complex.Im);
            // Asin of a real value outside -1..1 yields a nonzero imaginary part.
            value = System.Numerics.Complex.Asin(value);
            return new VirtualLabAPI.Core.Numerics.Complex(value.Real, value.Imaginary);
        }

        #endregion
    }
}
