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
