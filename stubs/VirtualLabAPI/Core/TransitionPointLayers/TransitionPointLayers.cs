// Stand-in for the host program's transition point layers (VirtualLabAPI.Core.TransitionPointLayers): a periodic
// structure cut in z into homogeneous-in-z layers; in each layer the medium changes at transition points in x
// (2D structures) or is given on a grid over the period (3D structures). The generator slices an interface/medium
// sequence at every distinct profile height.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VirtualLabAPI.Core.GeometryDescription;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;

namespace VirtualLabAPI.Core.TransitionPointLayers
{
    /// <summary>One layer of a 2D structure: Media[i] fills [TransitionPoints[i], TransitionPoints[i+1]) of the period.</summary>
    [Serializable]
    public class TransitionPointLayer2D
    {
        public double Thickness { get; set; }
        public List<double> TransitionPoints { get; set; } = new List<double>();
        public List<HomogeneousMedium> Media { get; set; } = new List<HomogeneousMedium>();

        /// <summary>Medium at x (x taken modulo the period starting at TransitionPoints[0]).</summary>
        public HomogeneousMedium MediumAt(double x, double period)
        {
            double start = TransitionPoints[0];
            double u = start + ((x - start) % period + period) % period;
            int i = TransitionPoints.Count - 1;
            while (i > 0 && TransitionPoints[i] > u) i--;
            return Media[i];
        }
    }

    /// <summary>A structure periodic in x, infinite in y: layers from the medium before to the medium after.</summary>
    [Serializable]
    public class TransitionPointLayers2D
    {
        public double Period { get; set; }
        public List<TransitionPointLayer2D> Layers { get; set; } = new List<TransitionPointLayer2D>();
    }

    /// <summary>One layer of a 3D structure: the medium on an Nx × Ny grid of sample centres over the period.</summary>
    [Serializable]
    public class TransitionPointLayer3D
    {
        public double Thickness { get; set; }
        public HomogeneousMedium[,] Media { get; set; }
    }

    /// <summary>A structure periodic in x and y.</summary>
    [Serializable]
    public class TransitionPointLayers3D
    {
        public TransitionPointLayers3D(TransitionPointLayers3D layers, List<double> specifiedTansitionPointLayers)
        {
            Period = layers.Period;
            MediumBefore = layers.MediumBefore;
            MediumAfter = layers.MediumAfter;
            Layers = layers.Layers;
            SpecifiedTransitionPointLayers = specifiedTansitionPointLayers;
        }

        internal TransitionPointLayers3D() { }

        public VectorD Period { get; set; }
        public HomogeneousMedium MediumBefore { get; set; }
        public HomogeneousMedium MediumAfter { get; set; }
        public List<TransitionPointLayer3D> Layers { get; set; } = new List<TransitionPointLayer3D>();
        /// <summary>z positions of the layer boundaries, from the medium before.</summary>
        public List<double> SpecifiedTransitionPointLayers { get; set; } = new List<double>();
    }

    /// <summary>Slices an interface/medium sequence [medium before, (interface, medium behind)...] into layers.</summary>
    public class TransitionPointsGenerator
    {
        readonly List<InterfaceMedium> _sequence;
        readonly RectangleD _domain;

        public TransitionPointsGenerator(List<InterfaceMedium> interfaceMedia, RectangleD domain)
        {
            _sequence = interfaceMedia;
            _domain = domain;
        }

        /// <summary>Layers of a structure periodic in x with the domain's x size as period.</summary>
        public TransitionPointLayers2D GenerateTransitionPoints2D(bool doLayersRefractAtInterfaces, double offsetGlobal, double wavelength,
            bool applyAccuracyToDistance, double accuracy, int minimumNumberOfLayers, bool mergeEqualLayers, double accuracyTilt,
            double thicknessY, bool setTilts, bool reverseLayers, CancellationToken cancellationToken)
        {
            double period = _domain.Size.X, x0 = _domain.Center.X - period / 2;
            int n = samplesPerPeriod(accuracy);
            var result = new TransitionPointLayers2D { Period = period };
            foreach (var slice in slices(accuracy))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var layer = new TransitionPointLayer2D { Thickness = slice.Item2 - slice.Item1 };
                for (int i = 0; i < n; i++)
                {
                    double x = x0 + (i + 0.5) * period / n;
                    HomogeneousMedium m = mediumAt(new VectorD(x, 0), (slice.Item1 + slice.Item2) / 2);
                    if (layer.Media.Count == 0 || layer.Media[layer.Media.Count - 1] != m)
                    {
                        layer.TransitionPoints.Add(layer.Media.Count == 0 ? x0 : x - period / n / 2);
                        layer.Media.Add(m);
                    }
                }
                result.Layers.Add(layer);
            }
            if (reverseLayers)
                result.Layers.Reverse();
            return result;
        }

        /// <summary>
        /// Layers of a structure periodic in x and y (an infinite period gives one sample). <paramref name="forwardDirection"/>
        /// lists the layers from the start of the sequence (light coming from the medium before), otherwise from its end; the
        /// z positions of the layer boundaries are returned in <paramref name="specifiedPoints"/>.
        /// </summary>
        public TransitionPointLayers3D GenerateTransitionPoints3D(double wavelength, bool doLayersRefractAtInterfaces, double accuracy,
            bool applyAccuracyToDistance, bool setTilts, double accuracyTilt, VectorD offsetGlobal, bool forwardDirection,
            CancellationToken cancellationToken, out List<double> specifiedPoints)
        {
            VectorD period = _domain.Size;
            int nx = double.IsInfinity(period.X) || period.X == 0 ? 1 : samplesPerPeriod(accuracy) / 8;
            int ny = double.IsInfinity(period.Y) || period.Y == 0 ? 1 : samplesPerPeriod(accuracy) / 8;
            var result = new TransitionPointLayers3D { Period = period };
            specifiedPoints = new List<double>();
            foreach (var slice in slices(accuracy))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var layer = new TransitionPointLayer3D { Thickness = slice.Item2 - slice.Item1, Media = new HomogeneousMedium[nx, ny] };
                for (int i = 0; i < nx; i++)
                    for (int j = 0; j < ny; j++)
                    {
                        double x = nx == 1 ? 0 : _domain.Center.X - period.X / 2 + (i + 0.5) * period.X / nx;
                        double y = ny == 1 ? 0 : _domain.Center.Y - period.Y / 2 + (j + 0.5) * period.Y / ny;
                        layer.Media[i, j] = mediumAt(new VectorD(x, y) + offsetGlobal, (slice.Item1 + slice.Item2) / 2);
                    }
                result.Layers.Add(layer);
                if (specifiedPoints.Count == 0) specifiedPoints.Add(slice.Item1);
                specifiedPoints.Add(slice.Item2);
            }
            result.MediumBefore = _sequence[0].Medium;
            result.MediumAfter = _sequence[_sequence.Count - 1].Medium;
            if (!forwardDirection)
                result.Layers.Reverse();
            return result;
        }

        static int samplesPerPeriod(double accuracy) { return Math.Max(64, (int)Math.Ceiling(512 * accuracy)); }

        /// <summary>z position of each interface of the sequence (index 0: none).</summary>
        double[] interfacePositions()
        {
            double[] z = new double[_sequence.Count];
            for (int i = 2; i < _sequence.Count; i++)
                z[i] = z[i - 1] + _sequence[i - 1].Distance;
            return z;
        }

        /// <summary>Medium at lateral position p and height z: the medium behind the last interface below z.</summary>
        HomogeneousMedium mediumAt(VectorD p, double z)
        {
            double[] zi = interfacePositions();
            HomogeneousMedium m = _sequence[0].Medium;
            for (int i = 1; i < _sequence.Count; i++)
                if (z > zi[i] + _sequence[i].Interface.ProfileHeight(p))
                    m = _sequence[i].Medium;
            return m;
        }

        /// <summary>[z start, z end] of every layer: between consecutive distinct profile heights (at most 16·accuracy levels per interface).</summary>
        List<Tuple<double, double>> slices(double accuracy)
        {
            double[] zi = interfacePositions();
            VectorD period = _domain.Size;
            double px = double.IsInfinity(period.X) || period.X == 0 ? 0 : period.X;
            double py = double.IsInfinity(period.Y) || period.Y == 0 ? 0 : period.Y;
            int n = samplesPerPeriod(accuracy), maxLevels = Math.Max(2, (int)Math.Ceiling(16 * accuracy));
            var levels = new SortedSet<double>();
            for (int i = 1; i < _sequence.Count; i++)
            {
                var heights = new SortedSet<double>();
                for (int a = 0; a < n; a++)
                    for (int b = 0; b < (py > 0 ? 8 : 1); b++)
                        heights.Add(Math.Round(_sequence[i].Interface.ProfileHeight(new VectorD(_domain.Center.X + (a + 0.5) / n * px - px / 2,
                                                                                               _domain.Center.Y + (b + 0.5) / 8 * py - py / 2)), 15));
                double lo = heights.Min, hi = heights.Max;
                if (heights.Count > maxLevels)
                {
                    heights.Clear();
                    for (int k = 0; k < maxLevels; k++) heights.Add(lo + (hi - lo) * k / (maxLevels - 1));
                }
                foreach (double h in heights) levels.Add(zi[i] + h);
            }
            var result = new List<Tuple<double, double>>();
            double previous = double.NaN;
            foreach (double z in levels)
            {
                if (!double.IsNaN(previous) && z - previous > 1e-15)
                    result.Add(Tuple.Create(previous, z));
                previous = z;
            }
            return result;
        }
    }
}
