/*
 * Lists the two optimization kinds that can be selected.
 */
using VirtualLabAPI.Core;
using VirtualLabAPI.Core.BasicFunctions;

namespace VirtualLab.Design.Core.OptiSLang
{
    public enum OptimizationType
    {
        Evolutionary,
        Sensitive
    }
}
