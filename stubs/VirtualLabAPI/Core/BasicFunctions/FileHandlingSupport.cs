// Stand-in for the host API's file name helpers (VirtualLabAPI.Core.BasicFunctions.FileHandlingSupport).
using System;
using System.IO;

namespace VirtualLabAPI.Core.BasicFunctions
{
    public static class FileHandlingSupport
    {
        /// <summary>"dir/name.ext" becomes "dir/name_yyyy-MM-dd_HH-mm-ss.ext".</summary>
        public static string AppendDateTimeToFileName(string fileName)
        {
            string name = Path.GetFileNameWithoutExtension(fileName) + DateTime.Now.ToString("_yyyy-MM-dd_HH-mm-ss") + Path.GetExtension(fileName);
            return Path.Combine(Path.GetDirectoryName(fileName) ?? "", name);
        }
    }
}
