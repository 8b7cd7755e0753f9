// Stand-in for the host program's parameter variation kinds (VirtualLabAPI.Core.ParameterExtraction).
namespace VirtualLabAPI.Core.ParameterExtraction
{
    /// <summary>How the parameters of a run are varied; callers spell "all combinations" two ways.</summary>
    public enum ParameterVariationType
    {
        All,
        PVT_ALL_COMBINATIONS = All,
        ParameterRun
    }
}
