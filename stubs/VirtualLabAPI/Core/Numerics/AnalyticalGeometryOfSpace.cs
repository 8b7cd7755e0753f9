// Stand-in for the host program's analytical geometry (VirtualLabAPI.Core.Numerics.AnalyticalGeometryOfSpace):
// intersections of lines in space.
using System;

namespace VirtualLabAPI.Core.Numerics
{
    public static class AnalyticalGeometryOfSpace
    {
        /// <summary>
        /// The point where two lines meet, or null if they don't: the midpoint of their closest points
        /// when these lie within <paramref name="tolerance"/> of each other (a tolerance of 0 allows
        /// only rounding errors). <paramref name="relation"/> tells how the lines lie.
        /// </summary>
        public static Position IntersectionOfTwoLines_withTolerance(PositionedLine line1, PositionedLine line2, double tolerance,
            ref PositionRelationOfGeometricalObjects relation)
        {
            Vector3D p1 = line1.Position.Coordinates, p2 = line2.Position.Coordinates;
            Vector3D d1 = line1.Direction, d2 = line2.Direction;
            Vector3D w = p1 - p2;
            double a = d1 * d1, b = d1 * d2, c = d2 * d2, d = d1 * w, e = d2 * w;
            double denominator = a * c - b * b;
            double scale = Math.Max(1e-300, Math.Max(w.Abs(), Math.Max(p1.Abs(), p2.Abs())));
            if (denominator <= 1e-14 * a * c)
            {
                // Parallel: identical if the second point lies on the first line.
                double distance = Vector3D.CrossProduct(w, d1).Abs() / Math.Sqrt(a);
                relation = distance <= tolerance + 1e-12 * scale ? PositionRelationOfGeometricalObjects.Identical : PositionRelationOfGeometricalObjects.Parallel;
                return null;
            }
            double t = (b * e - c * d) / denominator;
            double s = (a * e - b * d) / denominator;
            Vector3D q1 = p1 + t * d1, q2 = p2 + s * d2;
            if ((q1 - q2).Abs() > tolerance + 1e-12 * Math.Max(scale, Math.Max(q1.Abs(), q2.Abs())))
            {
                relation = PositionRelationOfGeometricalObjects.Skew;
                return null;
            }
            relation = PositionRelationOfGeometricalObjects.Intersecting;
            return new Position(0.5 * (q1 + q2));
        }

        public static double PointToPointDistance(Position position1, Position position2)
        {
            return (position1.Coordinates - position2.Coordinates).Abs();
        }

        /// <summary>The (unsigned) distance of the point from the plane.</summary>
        public static double PointToPlaneDistance(Position position, OrientedPlane plane)
        {
            return Math.Abs((position.Coordinates - plane.Position.Coordinates) * plane.Normal) / plane.Normal.Abs();
        }

        /// <summary>The distance of the point from the line, and the foot of the perpendicular on the line.</summary>
        public static double PointToLineDistance(Position position, PositionedLine line, out Position nearestPoint)
        {
            Vector3D p0 = line.Position.Coordinates, d = line.Direction;
            double t = ((position.Coordinates - p0) * d) / (d * d);
            nearestPoint = new Position(p0 + t * d, line.PositioningReferenceProvider, line.PositioningReferenceKey);
            return (position.Coordinates - nearestPoint.Coordinates).Abs();
        }

        /// <summary>
        /// The point where the infinite line meets the infinite plane; null (relation Parallel, or Identical when the line
        /// lies in the plane) if the line is parallel to the plane.
        /// </summary>
        public static Position IntersectionLineAndPlane(PositionedLine line, OrientedPlane plane, out PositionRelationOfGeometricalObjects relation)
        {
            Vector3D p0 = line.Position.Coordinates, d = line.Direction, n = plane.Normal;
            double along = d * n, offset = (plane.Position.Coordinates - p0) * n;
            if (Math.Abs(along) <= 1e-14 * d.Abs() * n.Abs())
            {
                relation = Math.Abs(offset) <= 1e-12 * n.Abs() * Math.Max(1e-300, Math.Max(p0.Abs(), plane.Position.Coordinates.Abs()))
                    ? PositionRelationOfGeometricalObjects.Identical : PositionRelationOfGeometricalObjects.Parallel;
                return null;
            }
            relation = PositionRelationOfGeometricalObjects.Intersecting;
            return new Position(p0 + offset / along * d, line.PositioningReferenceProvider, line.PositioningReferenceKey);
        }
    }
}
