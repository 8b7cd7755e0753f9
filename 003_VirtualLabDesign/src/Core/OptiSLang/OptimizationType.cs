using VirtualLabAPI.Core;
using VirtualLabAPI.Core.BasicFunctions;
using VirtualLabAPI.Core.NewStorageAndStates;
using VirtualLabAPI.Core.NewStorageAndStates.HelperFunctions;
using VirtualLabAPI.Core.SystemData.Models;
using VirtualLabAPI.Core.NewStorageAndStates.OptimizerSetting;
using VirtualLabAPI.Core.Optimization;
using VirtualLabAPI.Core.Optimization.ObjectiveFunctions.LambdaFunction;
using VirtualLabAPI.Core.Optimization.Optimizer;
using VirtualLabAPI.Core.SystemData;
using static VirtualLabAPI.Core.NewStorageAndStates.OptimizerSetting.OptimizationSettingHelpers;

namespace VirtualLab.Design.Core.OptiSLang
{
    /// <summary>
    /// Selects the optimization strategy to run.
    /// </summary>
    public enum OptimizationType
    {
        Evolutionary,
        Sensitive
    }
}
