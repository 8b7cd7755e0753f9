// Stand-in for the host program's licence (copy-protection) service: it always refuses.
// No key, setting, date or switch lets a check pass.
using System;

namespace VirtualLabAPI.Core.VLCopyProtection
{
    /// <summary>The toolboxes a licence check names.</summary>
    public enum ToolBoxes
    {
        LightGuideOptics,
        VirtualLab_Wide_Field_of_View_Visualization_and_Configuration,
        DiffractiveOptics_16,
        PrismBasedInOutCoupling
    }

    /// <summary>The level of a toolbox a check asks for.</summary>
    public enum ToolboxLevel
    {
        DefaultLevel,
        Designer
    }

    /// <summary>Thrown when a toolbox is not licensed.</summary>
    [Serializable]
    public class VirtualLabLicenseException : Exception
    {
        public VirtualLabLicenseException(string message) : base(message) { }
    }

    /// <summary>The licence check. This stand-in has no licence: every check refuses.</summary>
    public static class VirtualLabLicenseInformation
    {
        /// <summary>
        /// Refuses the toolbox: throws a <see cref="VirtualLabLicenseException"/> when
        /// <paramref name="returnException"/> is true, otherwise returns false.
        /// </summary>
        public static bool CheckToolBox(ToolBoxes toolBox, bool returnException = true, ToolboxLevel minLevel = ToolboxLevel.DefaultLevel)
        {
            if (returnException)
                throw new VirtualLabLicenseException("No valid licence for the toolbox \"" + toolBox + "\" (level " + minLevel + ") was found.");
            return false;
        }
    }
}
