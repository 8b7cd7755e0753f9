// Stand-in for the host program's global state (VirtualLabAPI.Core.Common.Globals): the message
// display writes to the console, folders point at this machine's temp and user folders.
using System;
using System.IO;

namespace VirtualLabAPI.Core.Common
{
    /// <summary>The host program's globals.</summary>
    public static class Globals
    {
        static DataDisplay _dataDisplay = new DataDisplay();

        /// <summary>The host's message and document display (here: the console).</summary>
        public static DataDisplay DataDisplay { get { return _dataDisplay; } }

        /// <summary>The same display, as the host's own code reaches it.</summary>
        public static DataDisplay DataDisplayInternal { get { return _dataDisplay; } }

        /// <summary>Folder for temporary files.</summary>
        public static string TempDir { get { return Path.GetTempPath(); } }

        /// <summary>Folder for the user's data.</summary>
        public static string UserDataDirectory
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VirtualLabData"); }
        }
    }

    /// <summary>The host's display of messages and documents; this stand-in writes to the console.</summary>
    public class DataDisplay : Talletro.Infrastructure.Interfaces.ILogMessages, Wyrowski.Infrastructure.Interfaces.ILogMessages
    {
        public void LogMessage(string message) { Console.WriteLine(message); }

        public void LogWarning(string message) { Console.WriteLine("Warning: " + message); }

        public void LogError(string message) { Console.WriteLine("Error: " + message); }
    }
}
