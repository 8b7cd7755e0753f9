// Stand-in for the host API's evaluation of sampled data (VirtualLabAPI.Core.Numerics.ComplexFieldEvaluation,
// DataArrayEvaluation, CoordinateTransformations, RectangleD): sums, extrema, centroids, uniformity.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace VirtualLabAPI.Core.Numerics
{
    /// <summary>An axis-parallel rectangle in physical coordinates.</summary>
    [Serializable]
    public struct RectangleD
    {
        public double X, Y, Width, Height;

        public RectangleD(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }

        public VectorD Center => new VectorD(X + Width / 2, Y + Height / 2);
        public VectorD Size => new VectorD(Width, Height);

        public static RectangleD RectangleDFromCenter(VectorD center, VectorD size)
        {
            return new RectangleD(center.X - size.X / 2, center.Y - size.Y / 2, size.X, size.Y);
        }

        public static explicit operator RectangleF(RectangleD r) { return new RectangleF((float)r.X, (float)r.Y, (float)r.Width, (float)r.Height); }
    }

    public static class ComplexAmplitudePropertyWrapper
    {
        /// <summary>Where the coordinate origin of a sampled field is fixed.</summary>
        public enum LocationFixation2D { TransversalPlane, RIGHT_BOTTOM }
    }

    public static class CoordinateTransformations
    {
        /// <summary>Physical position of a pixel (fractional indices allowed): x = (i - N/2)·dx, y likewise.</summary>
        public static VectorD PointFromPixelToPhysicalCoordinates(VectorD pixel, SamplingParameters sampling,
            ComplexAmplitudePropertyWrapper.LocationFixation2D locationFixation, bool ignored = false)
        {
            Vector n = sampling.SamplingPoints;
            return new VectorD((pixel.X - n.X / 2) * sampling.SamplingDistance.X, (pixel.Y - n.Y / 2) * sampling.SamplingDistance.Y);
        }

        /// <summary>
        /// The pixels whose centres lie in the physical rectangle; pixel i sits at x = (i - N/2)·dx.
        /// </summary>
        public static Rectangle RectangleFromPhysicalToPixelCoordinates(RectangleF rectangle, SamplingParameters sampling)
        {
            VectorD d = sampling.SamplingDistance;
            Vector n = sampling.SamplingPoints;
            int x0 = (int)Math.Ceiling(rectangle.Left / d.X + n.X / 2 - 1e-6), x1 = (int)Math.Floor(rectangle.Right / d.X + n.X / 2 + 1e-6);
            int y0 = n.Y == 1 ? 0 : (int)Math.Ceiling(rectangle.Top / d.Y + n.Y / 2 - 1e-6);
            int y1 = n.Y == 1 ? 0 : (int)Math.Floor(rectangle.Bottom / d.Y + n.Y / 2 + 1e-6);
            x0 = Math.Max(0, x0); y0 = Math.Max(0, y0); x1 = Math.Min(n.X - 1, x1); y1 = Math.Min(n.Y - 1, y1);
            return new Rectangle(x0, y0, Math.Max(0, x1 - x0 + 1), Math.Max(0, y1 - y0 + 1));
        }
    }

    public static class ComplexFieldEvaluation
    {
        /// <summary>Sum of the complex part over all samples.</summary>
        public static Complex GetSum(ComplexField field, ComplexPart part)
        {
            return GetSum(field, part, new Rectangle(0, 0, field._nx, field._ny));
        }

        /// <summary>Sum of the complex part over the samples in a pixel rectangle.</summary>
        public static Complex GetSum(ComplexField field, ComplexPart part, Rectangle region)
        {
            Complex s = Complex.Zero;
            for (int y = Math.Max(0, region.Top); y < Math.Min(field._ny, region.Bottom); y++)
                for (int x = Math.Max(0, region.Left); x < Math.Min(field._nx, region.Right); x++)
                    s += field[x, y].EvaluateComplexPart(part);
            return s;
        }

        public static void GetMinMaxValues(ComplexField field, FieldQuantity quantity, out double min, out double max)
        {
            min = double.MaxValue; max = double.MinValue;
            foreach (Complex v in field._v)
            {
                double q = v.EvaluateFielQuantity(quantity);
                if (q < min) min = q;
                if (q > max) max = q;
            }
        }

        public static Vector GetMaxValuePosition(ComplexField field, ComplexPart part) { return extremePosition(field, part, 1); }

        public static Vector GetMinValuePosition(ComplexField field, ComplexPart part) { return extremePosition(field, part, -1); }

        static Vector extremePosition(ComplexField field, ComplexPart part, int sign)
        {
            int best = 0;
            double bestValue = double.MinValue;
            for (int i = 0; i < field._v.Length; i++)
            {
                double q = sign * field._v[i].EvaluateComplexPart(part).Re;
                if (q > bestValue) { bestValue = q; best = i; }
            }
            return new Vector(best % field._nx, best / field._nx);
        }

        /// <summary>Centroid of the sample magnitudes, in (fractional) sample indices.</summary>
        public static VectorD GetCenterOfFieldValues(ComplexField field)
        {
            double s = 0, sx = 0, sy = 0;
            for (int y = 0; y < field._ny; y++)
                for (int x = 0; x < field._nx; x++)
                {
                    double w = field[x, y].Abs();
                    s += w; sx += w * x; sy += w * y;
                }
            return s > 0 ? new VectorD(sx / s, sy / s) : new VectorD(double.NaN, double.NaN);
        }

        /// <summary>
        /// Uniformity error (Imax - Imin)/(Imax + Imin) of the intensity ratio |E|²/|S|² over the samples of the region
        /// where the signal's intensity is at least 1 % of its maximum (with scale freedom the ratio's scale cancels;
        /// without it the intensities themselves are compared).
        /// </summary>
        public static double GetUniformityError(ComplexField field, SamplingParameters sampling, ComplexField signal, IRegion1D2D region, bool allowScaleFreedom)
        {
            double maxSignal = 0;
            foreach (Complex v in signal._v) maxSignal = Math.Max(maxSignal, v.Norm());
            double min = double.MaxValue, max = double.MinValue;
            Vector n = sampling.SamplingPoints;
            VectorD d = sampling.SamplingDistance;
            for (int y = 0; y < field._ny; y++)
                for (int x = 0; x < field._nx; x++)
                {
                    double s = signal[x, y].Norm();
                    if (s < 0.01 * maxSignal || s == 0) continue;
                    if (region != null && !region.IsInside((x - n.X / 2) * d.X, (y - n.Y / 2) * d.Y)) continue;
                    double q = allowScaleFreedom ? field[x, y].Norm() / s : field[x, y].Norm();
                    min = Math.Min(min, q); max = Math.Max(max, q);
                }
            if (max < min) return double.NaN;
            return max + min > 0 ? (max - min) / (max + min) : 0;
        }
    }

    public static partial class DataArrayEvaluation
    {
        /// <summary>
        /// Uniformity error of one subset against the reference data (subset of the same index, or 0), as
        /// (max - min)/(max + min) of the ratio data/reference where the reference is at least 1 % of its maximum.
        /// </summary>
        public static List<PhysicalValue> UniformityError(DataArray2D dataArray, int subsetIndex, DataArray2D referenceData)
        {
            ComplexField data = dataArray.Data[subsetIndex];
            ComplexField reference = referenceData.Data[Math.Min(subsetIndex, referenceData.DimensionalityOfData - 1)];
            if (data.SamplingPoints != reference.SamplingPoints)
                throw new ArgumentException("Data and reference data must have the same number of data points.");
            double maxRef = 0;
            foreach (Complex v in reference._v) maxRef = Math.Max(maxRef, v.Abs());
            double min = double.MaxValue, max = double.MinValue;
            for (int i = 0; i < data._v.Length; i++)
            {
                double r = reference._v[i].Abs();
                if (r == 0 || r < 0.01 * maxRef) continue;
                double q = data._v[i].Abs() / r;
                min = Math.Min(min, q); max = Math.Max(max, q);
            }
            double error = max < min ? double.NaN : (max + min > 0 ? (max - min) / (max + min) : 0);
            return new List<PhysicalValue>
            {
                new PhysicalValue(error, PhysicalProperty.RelativeQuantity, "Uniformity Error of " + dataArray.CommentsOfDataEntries[subsetIndex])
            };
        }
    }
}
