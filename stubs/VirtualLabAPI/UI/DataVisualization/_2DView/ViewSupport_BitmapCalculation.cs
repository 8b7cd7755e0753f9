// Stand-in for the host program's bitmap rendering of 2D views
// (VirtualLabAPI.UI.DataVisualization._2DView.ViewSupport_BitmapCalculation): data arrays through a colour
// lookup table, chromatic fields sets through the colours of their wavelengths, animations frame by frame.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.UI.DataVisualization._2DView
{
    /// <summary>Calculation of the bitmaps that 2D views show.</summary>
    public static class ViewSupport_BitmapCalculation
    {
        /// <summary>
        /// Renders one subset: each pixel samples the data at its coordinate (pixel centres span the ranges, first
        /// and last pixel on the range ends; y grows upwards), takes the field quantity and colours its position
        /// between minValue and maxValue. Pixels outside the data, NaN values, and (for the phase, with a
        /// threshold) samples whose intensity is below relativeThreshold × maxIntensity get colorForUndefined.
        /// found tells whether any pixel got a defined value.
        /// </summary>
        public static Bitmap CalculateBitmapFromDataArray2D(DataArray2D dataArray, Size sizePixel, PhysicalValueRange xRange, PhysicalValueRange yRange,
            ViewInterpolationMode interpolationMode, int subsetIndex, FieldQuantity fieldQuantity, double relativeThresholdForPhaseArtifacts,
            double maxIntensity, double minValue, double maxValue, ColorLookUpTableForDataView2D colorTable, Color colorForUndefined,
            PixelFormat pixelFormat, ref bool found)
        {
            Bitmap bitmap = new Bitmap(sizePixel.Width, sizePixel.Height, pixelFormat);
            found = false;
            for (int py = 0; py < sizePixel.Height; py++)
                for (int px = 0; px < sizePixel.Width; px++)
                {
                    Complex? sample = Sample(dataArray, subsetIndex, PixelCoordinate(xRange, px, sizePixel.Width),
                        PixelCoordinate(yRange, sizePixel.Height - 1 - py, sizePixel.Height), interpolationMode);
                    double value = sample == null ? double.NaN : sample.Value.EvaluateFielQuantity(fieldQuantity);
                    if (sample != null && relativeThresholdForPhaseArtifacts > 0 && fieldQuantity == FieldQuantity.Phase_rad
                        && sample.Value.Norm() < relativeThresholdForPhaseArtifacts * maxIntensity)
                        value = double.NaN;
                    if (double.IsNaN(value))
                    {
                        bitmap.SetPixel(px, py, colorForUndefined);
                        continue;
                    }
                    found = true;
                    bitmap.SetPixel(px, py, colorTable.GetColor(maxValue > minValue ? (value - minValue) / (maxValue - minValue) : 0.5));
                }
            return bitmap;
        }

        /// <summary>
        /// Renders a chromatic fields set in perceived colours: per pixel the intensities |E|² of all wavelengths
        /// weighted by the colour of each wavelength, scaled so that the brightest pixel reaches full colour, times
        /// the brightness factor. noVisibleWavelength is true when no wavelength lies within 380-780 nm.
        /// </summary>
        public static Bitmap CalculateBitmapFromChromaticFieldsSet2D(ChromaticFieldsSet cfs, double brightnessFactor, bool interpolated,
            Size sizePixel, PhysicalValueRange xRange, PhysicalValueRange yRange, out bool noVisibleWavelength)
        {
            DataArray2D data = cfs.Stored2DDataSets;
            double[][] colors = cfs.Wavelengths.Select(WavelengthToRGB).ToArray();
            noVisibleWavelength = colors.All(c => c.Sum() == 0);
            var rgb = new double[sizePixel.Width, sizePixel.Height, 3];
            double max = 0;
            ViewInterpolationMode mode = interpolated ? ViewInterpolationMode.Bilinear : ViewInterpolationMode.NearestNeighbor;
            for (int py = 0; py < sizePixel.Height; py++)
                for (int px = 0; px < sizePixel.Width; px++)
                {
                    double x = PixelCoordinate(xRange, px, sizePixel.Width), y = PixelCoordinate(yRange, sizePixel.Height - 1 - py, sizePixel.Height);
                    for (int s = 0; s < colors.Length; s++)
                    {
                        double intensity = Sample(data, s, x, y, mode)?.Norm() ?? 0;
                        for (int k = 0; k < 3; k++)
                            max = Math.Max(max, rgb[px, py, k] += intensity * colors[s][k]);
                    }
                }
            Bitmap bitmap = new Bitmap(sizePixel.Width, sizePixel.Height, PixelFormat.Format32bppArgb);
            for (int py = 0; py < sizePixel.Height; py++)
                for (int px = 0; px < sizePixel.Width; px++)
                {
                    Func<int, int> channel = k => max > 0 ? (int)Math.Round(Math.Min(1, brightnessFactor * rgb[px, py, k] / max) * 255) : 0;
                    bitmap.SetPixel(px, py, Color.FromArgb(255, channel(0), channel(1), channel(2)));
                }
            return bitmap;
        }

        /// <summary>One frame per subset of each data array, all on the common scale of their minimum and maximum.</summary>
        public static Document CalculateAnimationFromDataArrays2D(DataArray2D[] dataArrays, FieldQuantity fieldQuantity,
            ColorLookUpTableForDataView2D colorLookUpTable, Size viewResolution, double relativeThresholdForPhaseArtifacts)
        {
            double min = double.PositiveInfinity, max = double.NegativeInfinity, maxIntensity = 0;
            foreach (DataArray2D da in dataArrays)
                for (int s = 0; s < da.Data.Length; s++)
                    for (int ix = 0; ix < da.NoOfDataPoints_X; ix++)
                        for (int iy = 0; iy < da.NoOfDataPoints_Y; iy++)
                        {
                            double v = da.Data[s][ix, iy].EvaluateFielQuantity(fieldQuantity);
                            if (!double.IsNaN(v)) { min = Math.Min(min, v); max = Math.Max(max, v); }
                            maxIntensity = Math.Max(maxIntensity, da.Data[s][ix, iy].Norm());
                        }
            var animation = new ImageDocument();
            foreach (DataArray2D da in dataArrays)
                for (int s = 0; s < da.Data.Length; s++)
                {
                    bool found = false;
                    animation.Frames.Add(CalculateBitmapFromDataArray2D(da, viewResolution, da.GetCoordinateRange_X(), da.GetCoordinateRange_Y(),
                        ViewInterpolationMode.NearestNeighbor, s, fieldQuantity, relativeThresholdForPhaseArtifacts, maxIntensity, min, max,
                        colorLookUpTable, Globals.Defaults.ColorUndefinedData_2D, PixelFormat.Format32bppArgb, ref found));
                }
            return animation;
        }

        static double PixelCoordinate(PhysicalValueRange range, int pixel, int pixels)
        {
            return pixels > 1 ? range.Value1 + pixel * (range.Value2 - range.Value1) / (pixels - 1) : 0.5 * (range.Value1 + range.Value2);
        }

        /// <summary>The subset's value at a coordinate (nearest sample, or bilinear); null outside the data.</summary>
        static Complex? Sample(DataArray2D data, int subset, double x, double y, ViewInterpolationMode mode)
        {
            int nx = data.NoOfDataPoints_X, ny = data.NoOfDataPoints_Y;
            double fx = data.SamplingDistance_X == 0 ? 0 : (x - data.CoordinateOfFirstDataPoint_X) / data.SamplingDistance_X;
            double fy = data.SamplingDistance_Y == 0 ? 0 : (y - data.CoordinateOfFirstDataPoint_Y) / data.SamplingDistance_Y;
            if (fx < -0.5 || fy < -0.5 || fx > nx - 0.5 || fy > ny - 0.5)
                return null;
            ComplexField f = data.Data[subset];
            if (mode == ViewInterpolationMode.NearestNeighbor)
                return f[Math.Max(0, Math.Min(nx - 1, (int)Math.Round(fx))), Math.Max(0, Math.Min(ny - 1, (int)Math.Round(fy)))];
            fx = Math.Max(0, Math.Min(nx - 1, fx));
            fy = Math.Max(0, Math.Min(ny - 1, fy));
            int x0 = Math.Min((int)fx, Math.Max(0, nx - 2)), y0 = Math.Min((int)fy, Math.Max(0, ny - 2));
            int x1 = Math.Min(x0 + 1, nx - 1), y1 = Math.Min(y0 + 1, ny - 1);
            double tx = fx - x0, ty = fy - y0;
            return (f[x0, y0] * (1 - tx) + f[x1, y0] * tx) * (1 - ty) + (f[x0, y1] * (1 - tx) + f[x1, y1] * tx) * ty;
        }

        /// <summary>Colour (r, g, b in [0, 1]) of a wavelength in metres; black outside 380-780 nm.</summary>
        static double[] WavelengthToRGB(double wavelength)
        {
            double nm = wavelength * 1e9, r = 0, g = 0, b = 0;
            if (nm >= 380 && nm < 440) { r = (440 - nm) / 60; b = 1; }
            else if (nm >= 440 && nm < 490) { g = (nm - 440) / 50; b = 1; }
            else if (nm >= 490 && nm < 510) { g = 1; b = (510 - nm) / 20; }
            else if (nm >= 510 && nm < 580) { r = (nm - 510) / 70; g = 1; }
            else if (nm >= 580 && nm < 645) { r = 1; g = (645 - nm) / 65; }
            else if (nm >= 645 && nm <= 780) { r = 1; }
            double fade = nm < 380 || nm > 780 ? 0 : nm < 420 ? 0.3 + 0.7 * (nm - 380) / 40 : nm > 700 ? 0.3 + 0.7 * (780 - nm) / 80 : 1;
            return new[] { r * fade, g * fade, b * fade };
        }
    }
}
