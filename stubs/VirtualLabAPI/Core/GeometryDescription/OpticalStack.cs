// Stand-in for the host program's geometry description (VirtualLabAPI.Core.GeometryDescription): stacks of
// interfaces between two homogeneous media.
using System;
using System.Collections.Generic;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;

namespace VirtualLabAPI.Core.GeometryDescription
{
    /// <summary>One interface of a stack and the medium behind it; Distance is the gap to the next interface.</summary>
    [Serializable]
    public class InterfaceMedium
    {
        public InterfaceMedium(ProfileHeightInterface opticalInterface, HomogeneousMedium medium, double distance)
        {
            Interface = opticalInterface; Medium = medium; Distance = distance;
        }

        public ProfileHeightInterface Interface { get; set; }
        public HomogeneousMedium Medium { get; set; }
        public double Distance { get; set; }
    }

    /// <summary>A periodic stack of interfaces between a medium before and a medium after.</summary>
    [Serializable]
    public class OpticalStack
    {
        public HomogeneousMedium MediumBefore { get; set; }
        public HomogeneousMedium MediumAfter { get; set; }

        /// <summary>Interfaces in z order; the medium of the last one is replaced by MediumAfter.</summary>
        public List<InterfaceMedium> Interfaces { get; set; } = new List<InterfaceMedium>();

        /// <summary>Period in x and y (infinite y for 1D gratings).</summary>
        public VectorD Period { get; set; } = new VectorD(1e-6, double.PositiveInfinity);

        /// <summary>Period in x.</summary>
        public double PeriodOneD => Period.X;

        /// <summary>Parameter-run settings stored with the stack (null if none).</summary>
        public List<VirtualLabAPI.Core.ParameterExtraction.VaryParameterData> ParameterRunParameters { get; set; }

        /// <summary>[medium before, interfaces with the medium behind each, last medium = medium after].</summary>
        public List<InterfaceMedium> GetInterfaceMediaSequenceOfStack(bool includeOuterMedia)
        {
            var sequence = new List<InterfaceMedium>();
            if (includeOuterMedia)
                sequence.Add(new InterfaceMedium(null, MediumBefore, 0));
            for (int i = 0; i < Interfaces.Count; i++)
            {
                var im = Interfaces[i];
                HomogeneousMedium medium = (i == Interfaces.Count - 1 && includeOuterMedia) ? MediumAfter : im.Medium;
                sequence.Add(new InterfaceMedium(im.Interface, medium, im.Distance));
            }
            return sequence;
        }

        public OpticalStack Clone()
        {
            var copy = (OpticalStack)MemberwiseClone();
            copy.Interfaces = Interfaces.ConvertAll(im => new InterfaceMedium((ProfileHeightInterface)im.Interface.Clone(), im.Medium, im.Distance));
            return copy;
        }
    }
}
