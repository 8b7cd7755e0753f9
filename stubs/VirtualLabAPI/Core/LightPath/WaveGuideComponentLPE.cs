// Stand-in for the host program's lightguide component (VirtualLabAPI.Core.LightPath.WaveGuideComponentLPE): a slab
// between two plane surfaces whose boundary operators carry grating layouts.
using System;
using VirtualLabAPI.Core.GeometryDescription;
using VirtualLabAPI.Core.Materials;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;

namespace VirtualLabAPI.Core.LightPath
{
    /// <summary>
    /// A lightguide: surface #1 at z = 0 and surface #2 at z = 1 mm (both plane, both with an empty grating layout);
    /// medium 0 (air) outside, medium 1 (n = 1.5) inside.
    /// </summary>
    [Serializable]
    public class WaveGuideComponentLPE : LightPathElement
    {
        public WaveGuideComponentLPE()
        {
            DisplayTitleExtended = "Light Guide";
            GeometryOfComponent = new Geometry();
            GeometryOfComponent.MediaList.Add(new HomogeneousMedium(new StandardMaterial("Air", 1.0)));
            GeometryOfComponent.MediaList.Add(new HomogeneousMedium(new StandardMaterial("Glass", 1.5)));
            for (int i = 0; i < 2; i++)
            {
                CartesianCoordinateSystem cs = new CartesianCoordinateSystem();
                cs.Origin.Coordinates = new Vector3D(0, 0, i * 1e-3);
                BoundarySegmentOfOpticalInterface segment = new BoundarySegmentOfOpticalInterface(new PlaneInterface { Name = "Plane Surface #" + (i + 1) }, cs, i == 0 ? 0 : 1, i == 0 ? 1 : 0);
                segment.Operator = new BoundaryOperatorSurfaceWithGratingLayout();
                GeometryOfComponent.ListOfBoundarySegments.Add(segment);
            }
        }

        public Geometry GeometryOfComponent { get; private set; }

        public override Geometry GeometryOfElement { get { return GeometryOfComponent; } }
    }
}
