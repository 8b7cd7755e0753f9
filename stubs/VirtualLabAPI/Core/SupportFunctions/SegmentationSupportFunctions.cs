// Stand-in for the host program's segmentation helpers (VirtualLabAPI.Core.SupportFunctions): Voronoi cells of
// positions clipped to a polygon, plus the tolerance comparisons the lightguide design uses.
using System;
using System.Collections.Generic;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.Numerics.Region2D;

namespace VirtualLabAPI.Core.Numerics
{
    /// <summary>A list addressed by long indices.</summary>
    [Serializable]
    public class LargeList<T>
    {
        readonly List<T> _items = new List<T>();

        public long Count { get { return _items.Count; } }

        public T this[long index]
        {
            get { return _items[(int)index]; }
            set { _items[(int)index] = value; }
        }

        public void Add(T item) { _items.Add(item); }
    }
}

namespace VirtualLabAPI.Core.SupportFunctions
{
    public static class SegmentationSupportFunctions
    {
        /// <summary>
        /// The Voronoi (nearest-neighbour) cell of each position, clipped to the region: cell i keeps the part of the
        /// region that is not farther from position i than from any other position. Cells come back in the order of
        /// the positions; positions that coincide share one cell.
        /// </summary>
        public static List<SimplePolygon> GetVoronoiSegmentation(LargeList<VectorD> positions, SimplePolygon region)
        {
            if (region == null)
                throw new ArgumentException("A region (simple polygon) is needed for the Voronoi segmentation.");
            if (positions.Count == 0)
                throw new ArgumentException("No positions for the Voronoi segmentation.");
            List<SimplePolygon> cells = new List<SimplePolygon>();
            for (long i = 0; i < positions.Count; i++)
            {
                SimplePolygon cell = region;
                for (long j = 0; j < positions.Count; j++)
                {
                    VectorD normal = positions[j] - positions[i];
                    if (j == i || normal.Abs() < 1e-12)
                        continue;
                    cell = cell.ClipByHalfPlane(0.5 * (positions[i] + positions[j]), normal);
                }
                cells.Add(cell);
            }
            return cells;
        }
    }

    public static partial class NumericalChecks
    {
        /// <summary>True if |value| is within the tolerance.</summary>
        public static bool IsEqualToZero(double value, double tolerance)
        {
            return Math.Abs(value) <= tolerance;
        }

        /// <summary>True if the values are equal (infinities of one sign included) or differ by at most the tolerance.</summary>
        public static bool AreEqual(double a, double b, double tolerance)
        {
            return a == b || Math.Abs(a - b) <= tolerance;
        }
    }
}
