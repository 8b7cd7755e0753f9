// Stand-in for the host program's 2D regions (VirtualLabAPI.Core.Numerics.Region2D): rectangles and
// simple polygons with inside tests, bounding boxes and polygon clipping.
using System;
using System.Collections.Generic;
using System.Linq;
using VirtualLabAPI.Core.Interfaces.Operators.GeometricRegion;

namespace VirtualLabAPI.Core.Numerics
{
    /// <summary>An axis-aligned rectangle in physical coordinates (lower-left corner and size).</summary>
    [Serializable]
    public class RectanglePhysical
    {
        public RectanglePhysical(VectorD lowerLeft, VectorD size)
        {
            Left = lowerLeft.X; Bottom = lowerLeft.Y; Width = size.X; Height = size.Y;
        }

        public double Left { get; private set; }
        public double Bottom { get; private set; }
        public double Width { get; private set; }
        public double Height { get; private set; }
        public double Right { get { return Left + Width; } }
        public double Top { get { return Bottom + Height; } }
        public VectorD Center { get { return new VectorD(Left + 0.5 * Width, Bottom + 0.5 * Height); } }
    }
}

namespace VirtualLabAPI.Core.Numerics.Region2D
{
    /// <summary>Kinds of 2D regions; callers spell the polygon kind two ways.</summary>
    public enum Region2DType
    {
        SimplePolygon,
        PolygonSimple = SimplePolygon,
        RectangularRegion
    }

    /// <summary>A rectangle given by its centre, width, height and rotation angle (radians).</summary>
    [Serializable]
    public class RectangularRegion : IGeometricRegion
    {
        public RectangularRegion(VectorD center, double width, double height, double rotationAngle, bool flagIterCoordinates = false,
            bool flagPhysical = true, PhysicalProperty propertyX = PhysicalProperty.Length, PhysicalProperty propertyY = PhysicalProperty.Length)
        {
            Center = center; Width = width; Height = height; RotationAngle = rotationAngle;
        }

        public VectorD Center { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double RotationAngle { get; set; }
        public string Name { get; set; } = "Rectangular Region";
        public Region2DType RegionType { get { return Region2DType.RectangularRegion; } }

        public RectanglePhysical AxisAlignedBoundingBox { get { return new SimplePolygon(Vertices).AxisAlignedBoundingBox; } }

        /// <summary>The four corners, counter-clockwise.</summary>
        public VectorD[] Vertices
        {
            get
            {
                double c = Math.Cos(RotationAngle), s = Math.Sin(RotationAngle);
                double[,] corners = { { -0.5, -0.5 }, { 0.5, -0.5 }, { 0.5, 0.5 }, { -0.5, 0.5 } };
                VectorD[] v = new VectorD[4];
                for (int i = 0; i < 4; i++)
                {
                    double x = corners[i, 0] * Width, y = corners[i, 1] * Height;
                    v[i] = new VectorD(Center.X + c * x - s * y, Center.Y + s * x + c * y);
                }
                return v;
            }
        }

        public bool IsInside(VectorD position)
        {
            double c = Math.Cos(-RotationAngle), s = Math.Sin(-RotationAngle);
            double dx = position.X - Center.X, dy = position.Y - Center.Y;
            double x = c * dx - s * dy, y = s * dx + c * dy;
            return Math.Abs(x) <= 0.5 * Width && Math.Abs(y) <= 0.5 * Height;
        }

        public object Clone() { return MemberwiseClone(); }
    }

    /// <summary>A simple (non self-intersecting) polygon given by its vertices.</summary>
    [Serializable]
    public class SimplePolygon : IGeometricRegion
    {
        public SimplePolygon(IEnumerable<VectorD> vertices)
        {
            Vertices = vertices.ToArray();
        }

        public SimplePolygon(RectanglePhysical rectangle, bool flagIterCoordinates)
            : this(new[] { new VectorD(rectangle.Left, rectangle.Bottom), new VectorD(rectangle.Right, rectangle.Bottom),
                new VectorD(rectangle.Right, rectangle.Top), new VectorD(rectangle.Left, rectangle.Top) })
        {
        }

        public VectorD[] Vertices { get; private set; }
        public string Name { get; set; } = "Polygon";
        public Region2DType RegionType { get { return Region2DType.SimplePolygon; } }

        /// <summary>Signed area (positive for counter-clockwise vertices).</summary>
        public double Area
        {
            get
            {
                double a = 0;
                for (int i = 0; i < Vertices.Length; i++)
                {
                    VectorD p = Vertices[i], q = Vertices[(i + 1) % Vertices.Length];
                    a += p.X * q.Y - q.X * p.Y;
                }
                return 0.5 * a;
            }
        }

        public RectanglePhysical AxisAlignedBoundingBox
        {
            get
            {
                double l = Vertices.Min(v => v.X), r = Vertices.Max(v => v.X), b = Vertices.Min(v => v.Y), t = Vertices.Max(v => v.Y);
                return new RectanglePhysical(new VectorD(l, b), new VectorD(r - l, t - b));
            }
        }

        /// <summary>Even-odd ray casting; points on the boundary count as inside.</summary>
        public bool IsInside(VectorD position)
        {
            bool inside = false;
            int n = Vertices.Length;
            for (int i = 0, j = n - 1; i < n; j = i++)
            {
                VectorD a = Vertices[i], b = Vertices[j];
                double cross = (b.X - a.X) * (position.Y - a.Y) - (b.Y - a.Y) * (position.X - a.X);
                if (Math.Abs(cross) < 1e-15 && position.X >= Math.Min(a.X, b.X) - 1e-15 && position.X <= Math.Max(a.X, b.X) + 1e-15
                    && position.Y >= Math.Min(a.Y, b.Y) - 1e-15 && position.Y <= Math.Max(a.Y, b.Y) + 1e-15)
                    return true;
                if ((a.Y > position.Y) != (b.Y > position.Y) && position.X < (b.X - a.X) * (position.Y - a.Y) / (b.Y - a.Y) + a.X)
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>
        /// Keeps the part of this polygon on the side of the line through <paramref name="point"/> with
        /// normal <paramref name="normal"/> where (p - point)·normal &lt;= 0 (Sutherland–Hodgman step).
        /// </summary>
        public SimplePolygon ClipByHalfPlane(VectorD point, VectorD normal)
        {
            List<VectorD> result = new List<VectorD>();
            int n = Vertices.Length;
            for (int i = 0; i < n; i++)
            {
                VectorD p = Vertices[i], q = Vertices[(i + 1) % n];
                double dp = (p.X - point.X) * normal.X + (p.Y - point.Y) * normal.Y;
                double dq = (q.X - point.X) * normal.X + (q.Y - point.Y) * normal.Y;
                if (dp <= 0)
                    result.Add(p);
                if ((dp < 0 && dq > 0) || (dp > 0 && dq < 0))
                {
                    double t = dp / (dp - dq);
                    result.Add(new VectorD(p.X + t * (q.X - p.X), p.Y + t * (q.Y - p.Y)));
                }
            }
            return new SimplePolygon(result) { Name = Name };
        }

        public object Clone() { return new SimplePolygon(Vertices) { Name = Name }; }
    }
}

namespace VirtualLabAPI.Core.Interfaces.Operators.GeometricRegion
{
    /// <summary>A 2D region a surface region is defined on.</summary>
    public interface IGeometricRegion : ICloneable
    {
        string Name { get; set; }
        VirtualLabAPI.Core.Numerics.Region2D.Region2DType RegionType { get; }
        VirtualLabAPI.Core.Numerics.RectanglePhysical AxisAlignedBoundingBox { get; }
        bool IsInside(VirtualLabAPI.Core.Numerics.VectorD position);
    }
}
