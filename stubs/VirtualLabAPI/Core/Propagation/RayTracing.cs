// Stand-in for the host program's non-sequential ray tracing of light paths (VirtualLabAPI.Core.Propagation): a plane
// wave traced through a lightguide slab (grating equation at grating regions, total internal reflection elsewhere)
// into a tree of mesh data at the grating hits, plus the ray bundle types the design reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VirtualLabAPI.Core.GeometryDescription;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;

namespace VirtualLabAPI.Core.Propagation
{
    /// <summary>Simulation engines.</summary>
    public enum PropagationEngine
    {
        PT_SCALAR,
        ABCD,
        Raytracing,
        PhysicalOptics,
        StrattonChu_LibraryEFie_Numerical
    }

    /// <summary>One grating interaction of a traced light path: the mesh data arriving there.</summary>
    [Serializable]
    public class GeometryLightPathTreeNode
    {
        public int Id { get; internal set; }
        /// <summary>Node the arriving light came from (-1: from the source).</summary>
        public int ParentId { get; internal set; }
        /// <summary>Order taken at the parent node to get here (0 from the source).</summary>
        public int OrderFromParent { get; internal set; }
        /// <summary>Zero-based boundary segment of the component.</summary>
        public int SegmentIndex { get; internal set; }
        /// <summary>Mesh data arriving at the region, in the segment's coordinate system.</summary>
        public MeshDataContainer IncidentField { get; internal set; }
    }

    /// <summary>The grating interactions of the light of one source mode.</summary>
    [Serializable]
    public class GeometryLightPathTree
    {
        public List<GeometryLightPathTreeNode> Nodes { get; private set; } = new List<GeometryLightPathTreeNode>();
        /// <summary>The source field arriving at the component (before its first interaction).</summary>
        public MeshDataContainer SourceField { get; internal set; }
        public double SourceRefractiveIndex { get; internal set; }

        public GeometryLightPathTreeNode GetNode(int id) { return id < 0 ? null : Nodes[id]; }
    }

    /// <summary>Ray tracing helpers.</summary>
    public static partial class RayTracingSupportFunction
    {
        const int _maximumNumberOfInteractions = 5000;

        class Ray
        {
            public Vector3D Position, Direction;
            public double RefractiveIndex, Energy;
            public int ParentId, Order, Depth;
        }

        /// <summary>
        /// Traces the plane wave of the light path's source (element 0) through its first lightguide component: the
        /// wave enters at the component's input position, each grating region hit splits it into the region's orders
        /// (grating equation, efficiencies of the region), surfaces without grating reflect it when it is totally
        /// internally reflected and let it leave otherwise. One tree per source.
        /// </summary>
        public static void RayTracingTreeAlgorithm2DNonSequential(Lightpath lightpath, PropagationEngine engine, Talletro.Infrastructure.Interfaces.ILogMessages logger,
            out List<GeometryLightPathTree> resultingTrees, bool calcOpticalPath = false, CancellationTokenSource cancellationTokenSource = null)
        {
            PlaneWaveGenerator source = (lightpath[0] as LightSourceWrapperNew).LightSourceOPS as PlaneWaveGenerator;
            int indexComponent = lightpath.GetLPEsForGivenType(typeof(WaveGuideComponentLPE), true).First();
            WaveGuideComponentLPE component = lightpath[indexComponent] as WaveGuideComponentLPE;
            Geometry geometry = component.GeometryOfComponent;
            double wavelength = source.Wavelength;
            double threshold = lightpath.EnergyThresholdNonSequential > 0 ? lightpath.EnergyThresholdNonSequential : 1e-10;
            GeometryLightPathTree tree = new GeometryLightPathTree();

            Vector3D start = -component.RelativeTranslationOfInputChannel;
            Ray first = new Ray { Position = start, Direction = source.GetDirection(), Energy = 1, ParentId = -1 };
            int firstSegment = nextHit(geometry, first, true, out double tFirst);
            if (firstSegment < 0)
                throw new ArgumentException("The light of the source does not reach the light guide component.");
            BoundarySegmentOfOpticalInterface entrySegment = geometry.ListOfBoundarySegments[firstSegment];
            first.RefractiveIndex = refractiveIndex(geometry, first.Direction.Z > 0 ? entrySegment.MediumInFront : entrySegment.MediumBehind, wavelength);
            double nSource = first.RefractiveIndex;
            tree.SourceRefractiveIndex = nSource;
            tree.SourceField = createMeshData(first.Position + first.Direction * tFirst - origin(entrySegment), first.Direction, 1, nSource, nSource, first.Direction, wavelength, source.ApertureSize);

            Queue<Ray> queue = new Queue<Ray>();
            queue.Enqueue(first);
            bool isFirst = true;
            while (queue.Count > 0 && tree.Nodes.Count < _maximumNumberOfInteractions)
            {
                if (cancellationTokenSource != null && cancellationTokenSource.IsCancellationRequested)
                    throw new OperationCanceledException();
                Ray ray = queue.Dequeue();
                int segmentIndex = nextHit(geometry, ray, isFirst, out double t);
                isFirst = false;
                if (segmentIndex < 0)
                    continue;
                BoundarySegmentOfOpticalInterface segment = geometry.ListOfBoundarySegments[segmentIndex];
                Vector3D hit = ray.Position + ray.Direction * t;
                Vector3D local = hit - origin(segment);
                VectorD size = segment.Interface.DefinitionArea.Size;
                if (Math.Abs(local.X) > 0.5 * size.X || Math.Abs(local.Y) > 0.5 * size.Y)
                    continue;
                bool incidentPlus = ray.Direction.Z > 0;
                double nFront = refractiveIndex(geometry, segment.MediumInFront, wavelength);
                double nBehind = refractiveIndex(geometry, segment.MediumBehind, wavelength);
                double nOther = incidentPlus ? nBehind : nFront;
                BoundaryOperatorSurfaceWithGratingLayout op = segment.Operator as BoundaryOperatorSurfaceWithGratingLayout;
                int key = op == null ? -1 : op.SurfaceLayoutOfOperator.GetKeyOfRegionAt(local.XY);
                GratingRegion region = key < 0 ? null : op.SurfaceLayoutOfOperator.SurfaceRegions[key] as GratingRegion;
                if (region == null)
                {
                    // Plain surface: total internal reflection, otherwise the light leaves through it.
                    double sinOut = ray.RefractiveIndex * Math.Sqrt(1 - ray.Direction.Z * ray.Direction.Z) / nOther;
                    if (sinOut >= 1)
                        queue.Enqueue(new Ray { Position = hit, Direction = new Vector3D(ray.Direction.X, ray.Direction.Y, -ray.Direction.Z), RefractiveIndex = ray.RefractiveIndex, Energy = ray.Energy, ParentId = ray.ParentId, Order = ray.Order, Depth = ray.Depth + 1 });
                    continue;
                }
                GeometryLightPathTreeNode node = new GeometryLightPathTreeNode
                {
                    Id = tree.Nodes.Count, ParentId = ray.ParentId, OrderFromParent = ray.Order, SegmentIndex = segmentIndex,
                    IncidentField = createMeshData(local, ray.Direction, ray.Energy, ray.RefractiveIndex, nSource, first.Direction, wavelength, source.ApertureSize)
                };
                tree.Nodes.Add(node);
                foreach (bool transmission in new[] { true, false })
                {
                    double nOut = transmission ? nOther : ray.RefractiveIndex;
                    bool outputPlus = transmission ? incidentPlus : !incidentPlus;
                    foreach (Grating1DChannelInformation channel in region.GetEfficiencies(local.XY, ray.Direction, transmission, wavelength, ray.RefractiveIndex, nOut))
                    {
                        double energy = ray.Energy * channel.EfficiencyValue;
                        if (energy < threshold)
                            continue;
                        Vector3D direction = DiffractedDirection(ray.Direction, ray.RefractiveIndex, nOut, outputPlus, channel.OrderNumber.X, region.Period.X, region.OrientationAngle, wavelength);
                        if (direction.IsUndefined)
                            continue;
                        queue.Enqueue(new Ray { Position = hit, Direction = direction, RefractiveIndex = nOut, Energy = energy, ParentId = node.Id, Order = channel.OrderNumber.X, Depth = ray.Depth + 1 });
                    }
                }
            }
            resultingTrees = new List<GeometryLightPathTree> { tree };
        }

        static Vector3D origin(BoundarySegmentOfOpticalInterface segment) { return segment.CoordinateSystem.Origin.Coordinates; }

        static double refractiveIndex(Geometry geometry, int mediumIndex, double wavelength)
        {
            return geometry.MediaList[mediumIndex].GetRealRefractiveIndex(new Vector3D(0, 0, 0), wavelength);
        }

        /// <summary>The nearest plane segment the ray meets (its index, -1 for none) and the distance to it.</summary>
        static int nextHit(Geometry geometry, Ray ray, bool allowZeroDistance, out double distance)
        {
            int index = -1;
            distance = double.MaxValue;
            for (int i = 0; i < geometry.ListOfBoundarySegments.Count; i++)
            {
                if (ray.Direction.Z == 0)
                    break;
                double t = (origin(geometry.ListOfBoundarySegments[i]).Z - ray.Position.Z) / ray.Direction.Z;
                if ((t > 1e-12 || (allowZeroDistance && t >= 0)) && t < distance)
                {
                    distance = t;
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// Mesh data of a plane wave carrying the part <paramref name="energy"/> of the source power: the chief node and
        /// four nodes at the edges of the beam footprint. The Jones vector is (a, 0) with the amplitude a for which the flux
        /// n·|kz|·|E|² against the source's is the energy part (as <see cref="RayleighAmplitudeForEfficiency"/>); energy factor |kz/kz_src|.
        /// </summary>
        static MeshDataContainer createMeshData(Vector3D position, Vector3D direction, double energy, double n, double nSource, Vector3D sourceDirection, double wavelength, VectorD aperture)
        {
            double kzSource = Math.Abs(sourceDirection.Z);
            double amplitude = RayleighAmplitudeForEfficiency(energy, sourceDirection, nSource, direction, n);
            VectorD h = aperture * 0.5;
            Vector3D[] positions = { position, position + new Vector3D(-h.X, 0, 0), position + new Vector3D(h.X, 0, 0), position + new Vector3D(0, -h.Y, 0), position + new Vector3D(0, h.Y, 0) };
            return new MeshDataContainer(wavelength, positions, positions.Select(p => direction).ToArray(),
                positions.Select(p => new VectorC(new Complex(amplitude), Complex.Zero)).ToArray(), positions.Select(p => Math.Abs(direction.Z) / kzSource).ToArray());
        }

        /// <summary>
        /// Grating equation: n_out·d'_t = n_in·d_t + m·λ/Λ·(cos α, sin α); d'_z from the unit length, with the sign of the
        /// output side. Undefined for evanescent orders.
        /// </summary>
        public static Vector3D DiffractedDirection(Vector3D incident, double nIn, double nOut, bool outputPlus, int order, double period, double orientationAngle, double wavelength)
        {
            double g = (order == 0 || double.IsInfinity(period)) ? 0 : order * wavelength / period;
            double kx = (nIn * incident.X + g * Math.Cos(orientationAngle)) / nOut;
            double ky = (nIn * incident.Y + g * Math.Sin(orientationAngle)) / nOut;
            double t = kx * kx + ky * ky;
            if (t >= 1)
                return Vector3D.UndefinedVector;
            return new Vector3D(kx, ky, (outputPlus ? 1 : -1) * Math.Sqrt(1 - t));
        }

        /// <summary>
        /// Rayleigh amplitude r that turns the x-polarised transverse field (Ex, 0) of direction <paramref name="incident"/> into
        /// a wave of direction <paramref name="output"/> carrying the flux part η: n_out·|kz_out|·r²·(1 + (dx/dz)²_out) =
        /// η·n_in·|kz_in|·(1 + (dx/dz)²_in) (the full field (Ex, Ey, −(dx·Ex + dy·Ey)/dz)).
        /// </summary>
        public static double RayleighAmplitudeForEfficiency(double efficiency, Vector3D incident, double nIn, Vector3D output, double nOut)
        {
            return Math.Sqrt(Math.Max(efficiency, 0) * nIn * Math.Abs(incident.Z) * xPolarisedNorm(incident) / (nOut * Math.Abs(output.Z) * xPolarisedNorm(output)));
        }

        /// <summary>|E|² of the full field of the transverse field (1, 0).</summary>
        static double xPolarisedNorm(Vector3D direction) { return 1 + direction.X * direction.X / (direction.Z * direction.Z); }

        /// <summary>The mesh data as a ray bundle (one ray per node) in the given medium.</summary>
        public static RayBundleInformation ConvertMDCToRayBundle(MeshDataContainer mdc, PropagationEngine engine, HomogeneousMedium medium, MeshDataContainer reference, bool flag)
        {
            return new RayBundleInformation(mdc, reference, medium);
        }
    }

    /// <summary>One ray of a ray bundle.</summary>
    [Serializable]
    public class VLRayInformation
    {
        public Vector3D Position { get; internal set; }
        public Vector3D Direction { get; internal set; }
        public Matrix2x2C FieldScalingFactorMatrix { get; internal set; }
        public VectorC Field { get; internal set; }
    }

    /// <summary>Rays with their fields, made from mesh data.</summary>
    [Serializable]
    public class RayBundleInformation
    {
        readonly List<VLRayInformation> _rays = new List<VLRayInformation>();
        readonly List<Vector3C> _fields = new List<Vector3C>();

        public RayBundleInformation(MeshDataContainer mdc, MeshDataContainer reference, HomogeneousMedium medium)
        {
            Wavelength = mdc.Wavelength;
            Medium = medium;
            IndexOfChiefRay = mdc.IndexChiefRay;
            double kzReference = Math.Abs(reference.GetDirectionAtNodeData()[reference.IndexChiefRay].Z);
            for (int i = 0; i < mdc.GetMesh().NumberOfNodes; i++)
            {
                Vector3D d = mdc.GetDirectionAtNodeData()[i];
                VLRayInformation ray = new VLRayInformation { Position = mdc.GetMesh().GetNodePosition(i), Direction = d, FieldScalingFactorMatrix = mdc.GetFieldScalingAtNodeData()[i], Field = mdc.GetFieldAtNodeData()[i] };
                _rays.Add(ray);
                VectorC e = ray.FieldScalingFactorMatrix * ray.Field * (mdc.GetEnergyConservationFactor()[i] * kzReference / Math.Abs(d.Z) * mdc.GeAbsorptionAtNodeData()[i]) * mdc.GetComplexInterfaceResponse()[i];
                _fields.Add(RayTracingSupportFunction.Calculate3DFieldVectorFrom2D(e.X, e.Y, d));
            }
        }

        public double Wavelength { get; private set; }
        public HomogeneousMedium Medium { get; private set; }
        public int IndexOfChiefRay { get; private set; }
        public int NumberOfNodesWithinRayBundle { get { return _rays.Count; } }
        public VLRayInformation this[int index] { get { return _rays[index]; } }

        /// <summary>Positions and directions are kept in the coordinate system of the mesh data.</summary>
        public void ResolveMappingInformationOnNodes(CartesianCoordinateSystem coordinateSystem) { }

        public Complex EvaluateFieldValue(VirtualLabAPI.Core.FieldRepresentations.HarmonicFieldComponents component, int index, bool flag1, bool flag2)
        {
            Vector3C e = _fields[index];
            switch (component)
            {
                case VirtualLabAPI.Core.FieldRepresentations.HarmonicFieldComponents.Ex: return e.X;
                case VirtualLabAPI.Core.FieldRepresentations.HarmonicFieldComponents.Ey: return e.Y;
                case VirtualLabAPI.Core.FieldRepresentations.HarmonicFieldComponents.Ez: return e.Z;
                default: return Complex.Zero;
            }
        }

        /// <summary>Extent of the ray positions relative to the chief ray.</summary>
        public void CalculateFieldSize(bool flag, out PhysicalValueRange xRange, out PhysicalValueRange yRange)
        {
            Vector3D c = _rays[IndexOfChiefRay].Position;
            xRange = new PhysicalValueRange(_rays.Min(r => r.Position.X - c.X), _rays.Max(r => r.Position.X - c.X), PhysicalProperty.Length);
            yRange = new PhysicalValueRange(_rays.Min(r => r.Position.Y - c.Y), _rays.Max(r => r.Position.Y - c.Y), PhysicalProperty.Length);
        }

        internal Vector3C GetField(int index) { return _fields[index]; }
    }

    /// <summary>Samples a ray bundle on an equidistant grid (each pixel takes the field of the nearest ray within a pixel pitch).</summary>
    public class RayBundleInformationConverter
    {
        readonly RayBundleInformation _bundle;
        readonly SamplingParameters _sampling;
        readonly VectorD _center;

        public RayBundleInformationConverter(RayBundleInformation bundle, SamplingParameters sampling, VectorD center)
        {
            _bundle = bundle; _sampling = sampling; _center = center;
        }

        public void ConvertToEquidistantFieldComponent(bool flag, Vector3D direction, object mapping, bool withEx, bool withEy, bool withEz, bool withHx, bool withHy, bool withHz,
            out ComplexField ex, out ComplexField ey, out ComplexField ez, out ComplexField hx, out ComplexField hy, out ComplexField hz)
        {
            Vector n = _sampling.SamplingPoints;
            VectorD d = _sampling.SamplingDistance;
            ex = new ComplexField(n); ey = new ComplexField(n); ez = new ComplexField(n);
            hx = new ComplexField(n); hy = new ComplexField(n); hz = new ComplexField(n);
            for (int iy = 0; iy < n.Y; iy++)
                for (int ix = 0; ix < n.X; ix++)
                {
                    VectorD p = new VectorD(_center.X + (ix - n.X / 2) * d.X, _center.Y + (iy - n.Y / 2) * d.Y);
                    int best = -1;
                    double bestDistance = double.MaxValue;
                    for (int i = 0; i < _bundle.NumberOfNodesWithinRayBundle; i++)
                    {
                        Vector3D q = _bundle[i].Position;
                        double dist = Math.Max(Math.Abs(q.X - p.X) / d.X, Math.Abs(q.Y - p.Y) / d.Y);
                        if (dist < bestDistance) { bestDistance = dist; best = i; }
                    }
                    if (best < 0 || bestDistance > 1)
                        continue;
                    Vector3C e = _bundle.GetField(best);
                    if (withEx) ex[ix, iy] = e.X;
                    if (withEy) ey[ix, iy] = e.Y;
                    if (withEz) ez[ix, iy] = e.Z;
                }
        }
    }

    /// <summary>Ray bundles for wavelengths and modes, in one medium and coordinate system.</summary>
    [Serializable]
    public class RayDistribution
    {
        readonly Dictionary<double, Dictionary<int, RayBundleInformation>> _bundles = new Dictionary<double, Dictionary<int, RayBundleInformation>>();

        public RayDistribution(List<double> wavelengths, int numberOfModes, HomogeneousMedium medium, CartesianCoordinateSystem coordinateSystem)
        {
            Medium = medium; CoordinateSystem = coordinateSystem;
            foreach (double w in wavelengths)
                _bundles[w] = new Dictionary<int, RayBundleInformation>();
        }

        public HomogeneousMedium Medium { get; private set; }
        public CartesianCoordinateSystem CoordinateSystem { get; private set; }

        public void AddCoherentMode(double wavelength, int modeIndex, RayBundleInformation bundle)
        {
            if (!_bundles.ContainsKey(wavelength))
                _bundles[wavelength] = new Dictionary<int, RayBundleInformation>();
            _bundles[wavelength][modeIndex] = bundle;
        }

        /// <summary>Field values are held per ray already; nothing is left to resolve.</summary>
        public void ResolveSmartHandlingOfFieldValues() { }

        public RayBundleInformation this[double wavelength, int modeIndex, int polarisationIndex] { get { return _bundles[wavelength][modeIndex]; } }
    }
}
