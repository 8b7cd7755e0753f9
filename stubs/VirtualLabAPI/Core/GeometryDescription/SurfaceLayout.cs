// Stand-in for the host program's component geometry and surface layouts (VirtualLabAPI.Core.GeometryDescription):
// plane boundary segments with media on both sides, a grating-layout boundary operator and its surface layout.
using System;
using System.Collections.Generic;
using System.Linq;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.Propagation;

namespace VirtualLabAPI.Core.GeometryDescription
{
    /// <summary>A Cartesian coordinate system given by its origin (axes parallel to the component's).</summary>
    [Serializable]
    public class CartesianCoordinateSystem
    {
        public Position Origin = new Position(new Vector3D(0, 0, 0));

        public CartesianCoordinateSystem() { }

        public CartesianCoordinateSystem(CartesianCoordinateSystem other)
        {
            Origin = new Position(other.Origin.Coordinates);
        }
    }

    /// <summary>Regions of a surface, addressed by key.</summary>
    [Serializable]
    public class SurfaceLayout
    {
        public SurfaceLayout(bool flagIterCoordinates = false) { }

        public SurfaceLayout(SurfaceLayout other)
        {
            foreach (KeyValuePair<int, SurfaceRegion> pair in other.SurfaceRegions)
                SurfaceRegions.Add(pair.Key, (SurfaceRegion)pair.Value.Clone());
        }

        public SortedDictionary<int, SurfaceRegion> SurfaceRegions { get; private set; } = new SortedDictionary<int, SurfaceRegion>();

        public int NumberOfRegions { get { return SurfaceRegions.Count; } }

        public void AddSurfaceRegion(int key, SurfaceRegion region, bool checkOverlap = false)
        {
            SurfaceRegions.Add(key, region);
        }

        public void RemoveSurfaceRegion(int key)
        {
            SurfaceRegions.Remove(key);
        }

        /// <summary>The first region (in key order) that contains the position, or -1.</summary>
        public int GetKeyOfRegionAt(VectorD position)
        {
            foreach (KeyValuePair<int, SurfaceRegion> pair in SurfaceRegions)
                if (pair.Value.IsInsideSurfaceRegion(position))
                    return pair.Key;
            return -1;
        }
    }

    /// <summary>Base of the operators that act at a boundary segment.</summary>
    [Serializable]
    public abstract class BoundaryOperatorBase
    {
        public abstract BoundaryOperatorBase CloneOperator();
    }

    /// <summary>Incident and output z direction of a boundary interaction (first: incident, second: output).</summary>
    public enum BoundaryOperatoreDirectionMode
    {
        PlusPlus,
        PlusMinus,
        MinusPlus,
        MinusMinus
    }

    /// <summary>A boundary operator whose surface carries a layout of grating regions.</summary>
    [Serializable]
    public class BoundaryOperatorSurfaceWithGratingLayout : BoundaryOperatorBase
    {
        /// <summary>While set, a surface outside grating regions reflects only by total internal reflection.</summary>
        public static bool SuppressReflectionsBesidesTotalReflectionForStandardSurfaceEffect = false;

        public BoundaryOperatorSurfaceWithGratingLayout() { }

        public BoundaryOperatorSurfaceWithGratingLayout(BoundaryOperatorSurfaceWithGratingLayout other)
        {
            SurfaceLayoutOfOperator = new SurfaceLayout(other.SurfaceLayoutOfOperator);
        }

        public SurfaceLayout SurfaceLayoutOfOperator { get; set; } = new SurfaceLayout(false);

        public override BoundaryOperatorBase CloneOperator() { return new BoundaryOperatorSurfaceWithGratingLayout(this); }

        /// <summary>
        /// Applies one order of one grating region to the incident mesh data: the direction follows the grating
        /// equation, the Jones vectors are multiplied by the channel's Rayleigh matrix (or √efficiency scaled to flux
        /// when none is set). <paramref name="regionKeyAndOrder"/> holds the region key in X and the order in Y.
        /// </summary>
        public void Apply(BoundaryOperatoreDirectionMode directionMode, OpticalMedium mediumInFront, OpticalMedium mediumBehind,
            OpticalInterface opticalInterface, MeshDataContainer incident, ref List<MeshDataContainer> scattered,
            bool flag1, bool flag2, PropagationEngine engine, Vector3D regionKeyAndOrder, bool flag3)
        {
            GratingRegion region = SurfaceLayoutOfOperator.SurfaceRegions[(int)regionKeyAndOrder.X] as GratingRegion;
            int order = (int)regionKeyAndOrder.Y;
            bool incidentPlus = directionMode == BoundaryOperatoreDirectionMode.PlusPlus || directionMode == BoundaryOperatoreDirectionMode.PlusMinus;
            bool outputPlus = directionMode == BoundaryOperatoreDirectionMode.PlusPlus || directionMode == BoundaryOperatoreDirectionMode.MinusPlus;
            Grating1DChannelInformation channel = region.GetChannelList(incidentPlus, outputPlus).First(c => c.OrderNumber.X == order);
            double nFront = mediumInFront.GetRealRefractiveIndex(new Vector3D(0, 0, 0), incident.Wavelength);
            double nBehind = mediumBehind.GetRealRefractiveIndex(new Vector3D(0, 0, 0), incident.Wavelength);
            double nIn = incidentPlus ? nFront : nBehind;
            double nOut = outputPlus ? nBehind : nFront;
            int n = incident.GetMesh().NumberOfNodes;
            Vector3D[] positions = new Vector3D[n], directions = new Vector3D[n];
            VectorC[] fields = new VectorC[n];
            double[] energy = new double[n];
            for (int i = 0; i < n; i++)
            {
                Vector3D d = incident.GetDirectionAtNodeData()[i];
                positions[i] = incident.GetMesh().GetNodePosition(i);
                directions[i] = RayTracingSupportFunction.DiffractedDirection(d, nIn, nOut, outputPlus, order, region.Period.X, region.OrientationAngle, incident.Wavelength);
                Matrix2x2C r = channel.RayleighCoefficientForPropagation.HasValue ? channel.RayleighCoefficientForPropagation.Value
                    : new Matrix2x2C(new Complex(RayTracingSupportFunction.RayleighAmplitudeForEfficiency(channel.EfficiencyValue, d, nIn, directions[i], nOut)));
                fields[i] = incident.GetFieldScalingAtNodeData()[i] * incident.GetFieldAtNodeData()[i];
                fields[i] = r * fields[i];
                energy[i] = incident.GetEnergyConservationFactor()[i] * Math.Abs(directions[i].Z / d.Z);
            }
            scattered = new List<MeshDataContainer> { new MeshDataContainer(incident.Wavelength, positions, directions, fields, energy, incident.IndexChiefRay) };
        }
    }

    /// <summary>A boundary of a component: an interface placed by a coordinate system, with media indices on both sides.</summary>
    [Serializable]
    public class BoundarySegmentOfOpticalInterface
    {
        public BoundarySegmentOfOpticalInterface(OpticalInterface opticalInterface, CartesianCoordinateSystem coordinateSystem, int mediumInFront, int mediumBehind)
        {
            Interface = opticalInterface; CoordinateSystem = coordinateSystem; MediumInFront = mediumInFront; MediumBehind = mediumBehind;
        }

        public BoundarySegmentOfOpticalInterface(BoundarySegmentOfOpticalInterface other)
        {
            Interface = other.Interface.Clone() as OpticalInterface;
            CoordinateSystem = new CartesianCoordinateSystem(other.CoordinateSystem);
            Operator = other.Operator?.CloneOperator();
            MediumInFront = other.MediumInFront;
            MediumBehind = other.MediumBehind;
        }

        public OpticalInterface Interface { get; set; }
        public CartesianCoordinateSystem CoordinateSystem { get; set; }
        public BoundaryOperatorBase Operator { get; set; }
        /// <summary>Index (into the geometry's media list) of the medium on the −z side.</summary>
        public int MediumInFront { get; set; }
        /// <summary>Index of the medium on the +z side.</summary>
        public int MediumBehind { get; set; }
    }

    /// <summary>The geometry of a component: boundary segments and the media between them.</summary>
    [Serializable]
    public class Geometry
    {
        public List<BoundarySegmentOfOpticalInterface> ListOfBoundarySegments { get; private set; } = new List<BoundarySegmentOfOpticalInterface>();
        public List<OpticalMedium> MediaList { get; private set; } = new List<OpticalMedium>();
    }
}
