/*
 * Entry points for running an optiSLang optimization on a light path. The GUI method wraps the
 * setup in a new OptiSLangOptimization document and shows it. A private helper finds the optiSLang
 * installation directory by reading the InstallPath value under a version-specific key in the
 * local machine registry.
 */
using Microsoft.Win32;
using System;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.LightPath;

namespace VirtualLab.Design.Core.OptiSLang
{
    /// <summary>
    /// Provides functions for using optiSLang optimization.
    /// </summary>
    public static class OptiSLangSupport
    {
        /// <summary>
        /// The path is relative to HKEY_LOCAL_MACHINE and includes the version, so only an
        /// installation registered under this exact key is found.
        /// </summary>
        private const string oslRegistryEntry = @"SOFTWARE\Dynardo\optiSLang\7.2.0";


        public static void OptimizeWithOptiSLang_GUI(Lightpath opticalSetup)
        {

            OptiSLangOptimization osoDoc = new OptiSLangOptimization(opticalSetup);
            Globals.DataDisplay.ShowDocument(osoDoc, true);
        }

       
        private static string getOSLInstallPath()
        {
            RegistryKey hklmKey;

            // 1. Search registry entry and get installation path
            if (Environment.Is64BitOperatingSystem)
            {
                // The view is chosen from the OS bitness, so a 32-bit process on a 64-bit Windows
                // still reads the 64-bit hive and avoids WOW6432Node redirection.
                hklmKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            }
            else
            {
                hklmKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            }

            string oslInstallPath = null;

            if (hklmKey != null)
            {
                // Both keys are disposed after the read. If the subkey is missing, ?. gives null
                // instead of throwing.
                using (hklmKey)
                using (RegistryKey oslKey = hklmKey.OpenSubKey(oslRegistryEntry))
                    oslInstallPath = (string)oslKey?.GetValue("InstallPath");
            }

            // A missing key or a missing InstallPath value both end here as an ArgumentException.
            if(oslInstallPath == null)
            {
                throw new ArgumentException("OptiSLang is not installed.");
                
            }

            return oslInstallPath;
                      
        }
    }
}
