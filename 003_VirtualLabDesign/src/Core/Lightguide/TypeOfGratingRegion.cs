/*
 * Names the three grating regions of a lightguide, each with a display description.
 */
using VirtualLabAPI.Core;
using VirtualLabAPI.Core.BasicFunctions;

namespace VirtualLab.Design.Core.Lightguide
{
    public enum TypeOfGratingRegion
    {
        [EnumDescription("Incoupling Grating")]
        IncouplingRegion,
        [EnumDescription("Eye Pupil Expander")]
        EPERegion,
        [EnumDescription("Outcoupling Grating")]
        OutcouplingRegion,
    }
}
