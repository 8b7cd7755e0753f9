// Stand-in for the host program's start-up configuration (VirtualLabAPI.Core.SimulationWrappers.Configuration).
using System.IO;
using VirtualLabAPI.Core.Common;

namespace VirtualLabAPI.Core.SimulationWrappers
{
    /// <summary>Sets up the host's environment before a program of the suite does its work.</summary>
    public static class Configuration
    {
        /// <summary>Prepares the globals: the message display and the user's data folder.</summary>
        public static void GlobalInitialization()
        {
            Directory.CreateDirectory(Globals.UserDataDirectory);
            Globals.DataDisplay.LogMessage("Environment initialized; user data in " + Globals.UserDataDirectory);
        }
    }
}
