// Stands in for the host API's positioned geometric objects (Position, PositionedLine, OrientedPlane, PositionRelationOfGeometricalObjects).
using System;

namespace VirtualLabAPI.Core.Numerics
{
    /// <summary>How two geometrical objects lie to each other.</summary>
    public enum PositionRelationOfGeometricalObjects
    {
        Intersecting,
        Parallel,
        Identical,
        Skew,
    }

    /// <summary>A point, given in the coordinate system named by a positioning reference (none: global).</summary>
    [Serializable]
    public class Position
    {
        public Vector3D Coordinates { get; set; }
        public object PositioningReferenceProvider { get; set; }
        public string PositioningReferenceKey { get; set; }

        public Position(Vector3D position, object positioningReferenceProvider = null, string positioningReferenceKey = null)
        {
            Coordinates = position;
            PositioningReferenceProvider = positioningReferenceProvider;
            PositioningReferenceKey = positioningReferenceKey;
        }

        public override string ToString() => Coordinates.ToString();
    }

    /// <summary>A straight line through a position along a direction.</summary>
    [Serializable]
    public class PositionedLine
    {
        public Position Position { get; set; }
        public Vector3D Direction { get; set; }
        public object PositioningReferenceProvider => Position.PositioningReferenceProvider;
        public string PositioningReferenceKey => Position.PositioningReferenceKey;

        public PositionedLine(Position position, Vector3D direction)
        {
            Position = position;
            Direction = direction;
        }
    }

    /// <summary>A plane through a position with a normal vector.</summary>
    [Serializable]
    public class OrientedPlane
    {
        public Position Position { get; set; }
        public Vector3D Normal { get; set; }

        public OrientedPlane(Position position, Vector3D normal)
        {
            Position = position;
            Normal = normal;
        }
    }

    /// <summary>An interval of values of one physical property.</summary>
    [Serializable]
    public class PhysicalValueRange
    {
        public double Value1 { get; set; }
        public double Value2 { get; set; }
        public PhysicalProperty PhysicalProperty { get; set; }

        public PhysicalValueRange(double value1, double value2, PhysicalProperty physicalProperty = PhysicalProperty.None)
        {
            Value1 = value1;
            Value2 = value2;
            PhysicalProperty = physicalProperty;
        }

        public double Minimum => Math.Min(Value1, Value2);
        public double Maximum => Math.Max(Value1, Value2);
        public bool RangeContainsDoubleValue(double value) => value >= Minimum && value <= Maximum;
        public override string ToString() => PhysicalUnits.FormatPhysicalUnit(Minimum, PhysicalProperty) + " – " + PhysicalUnits.FormatPhysicalUnit(Maximum, PhysicalProperty);
    }
}
