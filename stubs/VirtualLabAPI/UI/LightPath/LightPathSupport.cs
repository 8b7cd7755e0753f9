// Stand-in for the host program's light path view helpers (VirtualLabAPI.UI.LightPath): element labels and the
// removal of cached grating results from lightguides.
using VirtualLabAPI.Core.GeometryDescription;
using VirtualLabAPI.Core.LightPath;

namespace VirtualLabAPI.UI.LightPath
{
    public static class GeometryViewSupportFunctions
    {
        /// <summary>Label of a surface of an element, e.g. "#1 Light Guide | Surface #2 (Plane Surface #2)".</summary>
        public static string CreateInternLPELabel(LightPathElement element, BoundarySegmentOfOpticalInterface segment, int segmentIndex)
        {
            return "#" + element.Index + " " + element.DisplayTitleExtended + " | Surface #" + (segmentIndex + 1) + " (" + segment.Interface.Name + ")";
        }
    }

    public static class LightPathTools_GUISupport
    {
        /// <summary>Clears the cached grating results of all grating regions of the lightguides of the setup.</summary>
        public static void RemoveAllLookupTablesFromWaveguideSystem(Lightpath lightpath)
        {
            foreach (int index in lightpath.GetLPEsForGivenType(typeof(WaveGuideComponentLPE), true))
                foreach (BoundarySegmentOfOpticalInterface segment in (lightpath[index] as WaveGuideComponentLPE).GeometryOfComponent.ListOfBoundarySegments)
                    if (segment.Operator is BoundaryOperatorSurfaceWithGratingLayout op)
                        foreach (SurfaceRegion region in op.SurfaceLayoutOfOperator.SurfaceRegions.Values)
                            if (region is GratingRegion grating)
                                grating.LUTGratingResults = null;
        }
    }
}
