// Stand-in for the host program's parameter run modes (VirtualLabAPI.Core.ParameterRuns).
namespace VirtualLabAPI.Core.ParameterRuns
{
    /// <summary>What a parameter variation control lets the user edit.</summary>
    public enum ParameterRunMode
    {
        VaryOnlyParameterRanges
    }
}
