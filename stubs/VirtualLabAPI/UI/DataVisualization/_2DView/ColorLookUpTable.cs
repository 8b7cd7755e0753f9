// Stand-in for the host program's colour lookup tables of 2D views
// (VirtualLabAPI.UI.DataVisualization._2DView): a table maps a value in [0, 1] linearly onto its colour stops.
using System;
using System.Drawing;

namespace VirtualLabAPI.UI.DataVisualization
{
    /// <summary>How views interpolate between samples.</summary>
    public enum ViewInterpolationMode { NearestNeighbor, Bilinear, Bicubic }
}

namespace VirtualLabAPI.UI.DataVisualization._2DView
{
    /// <summary>Predefined colour lookup tables.</summary>
    public enum PredefinedColorLookupTableType { GrayScale, Rainbow, Hot, Cyclic }

    /// <summary>Colour lookup table: colours interpolated linearly between equidistant stops.</summary>
    [Serializable]
    public class ColorLookUpTableForDataView2D
    {
        public Color[] Stops { get; }

        public ColorLookUpTableForDataView2D(params Color[] stops) { Stops = stops; }

        /// <summary>The colour of a relative value (clamped to [0, 1]; NaN gives the first stop).</summary>
        public Color GetColor(double relativeValue)
        {
            if (double.IsNaN(relativeValue)) relativeValue = 0;
            double t = Math.Max(0, Math.Min(1, relativeValue)) * (Stops.Length - 1);
            int i = Math.Min((int)t, Stops.Length - 2);
            double f = t - i;
            Color a = Stops[i], b = Stops[i + 1];
            return Color.FromArgb(255, (int)Math.Round(a.R + f * (b.R - a.R)), (int)Math.Round(a.G + f * (b.G - a.G)), (int)Math.Round(a.B + f * (b.B - a.B)));
        }

        public static ColorLookUpTableForDataView2D GetPredefinedCLUT(PredefinedColorLookupTableType type)
        {
            switch (type)
            {
                case PredefinedColorLookupTableType.GrayScale: return new ColorLookUpTableForDataView2D(Color.Black, Color.White);
                case PredefinedColorLookupTableType.Hot: return new ColorLookUpTableForDataView2D(Color.Black, Color.Red, Color.Yellow, Color.White);
                case PredefinedColorLookupTableType.Cyclic: return new ColorLookUpTableForDataView2D(Color.Red, Color.Yellow, Color.Lime, Color.Cyan, Color.Blue, Color.Magenta, Color.Red);
                default: return new ColorLookUpTableForDataView2D(Color.Navy, Color.Blue, Color.Cyan, Color.Lime, Color.Yellow, Color.Red, Color.DarkRed);
            }
        }
    }
}
