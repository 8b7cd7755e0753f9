// Stand-in for the host program's coatings (VirtualLabAPI.Core.Coating): a standard coating is a list of
// homogeneous thin films; which side of an interface it lies on.
using System;
using System.Collections.Generic;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.Materials;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.Core.Coating
{
    /// <summary>Side of the interface the coating lies on: front = side of the medium before.</summary>
    public enum CoatingOrientation
    {
        Front,
        Back
    }

    /// <summary>Any coating of an interface.</summary>
    [Serializable]
    public abstract class CoatingBase
    {
    }

    /// <summary>One film of a coating.</summary>
    [Serializable]
    public class CoatingLayer
    {
        public CoatingLayer(HomogeneousMedium medium, double thickness) { Medium = medium; Thickness = thickness; }
        public HomogeneousMedium Medium { get; set; }
        public double Thickness { get; set; }
    }

    /// <summary>A stack of homogeneous films, listed from the outer film to the film on the interface.</summary>
    [Serializable]
    public class StandardCoating : CoatingBase
    {
        public List<CoatingLayer> Layers { get; set; } = new List<CoatingLayer>();

        /// <summary>Film thickness factor at a point of a curved surface: cosine law of vapour deposition (1 on a plane).</summary>
        public double GetHertzKnudsenFactor(VectorD position, Vector3D surfaceNormal, double profileHeight)
        {
            return Math.Abs(surfaceNormal.Z) / surfaceNormal.Abs();
        }
    }

    public static class CoatingSupportFunctions
    {
        /// <summary>True if the coating of the interface lies on the side of the medium before it.</summary>
        public static bool ApplyCoatingOnFront(ProfileHeightInterface surface, StandardMaterial materialAfter, StandardMaterial materialBefore)
        {
            return surface.CoatingOrientation == CoatingOrientation.Front;
        }
    }
}
