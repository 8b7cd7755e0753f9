using System;
using System.Windows.Forms;
using VirtualLab.Design;
using VirtualLabAPI.Core.ExportImport.Zemax;
using VirtualLabAPI.Core.ExternalExecution;
using VirtualLabAPI.Core.SimulationWrappers;
using Talletro.Infrastructure.Interfaces;
using VirtualLabAPI.Core.Common;

namespace VirtualLab.Converter.Net48
{
    class Program
    {
        /// <summary>
        /// Returns the process exit code: 0 when neither mode runs or convert mode runs, otherwise
        /// the import result cast from ZemaxExitCode.
        /// </summary>
        static int Main(string[] args)
        {
            Application.EnableVisualStyles();

            // Runs before argument parsing so the suite's environment is set up first.
            Configuration.GlobalInitialization();
            CommandLineArguments arg = new CommandLineArguments(args);
            int ret = 0;

            if (arg.ConvertMode)
            {
                BatchModeSupport.TriggerConvertMode(arg);
            }
            else if (arg.ZmxImportMode != ZemaxImportMode.None)
            {
                try
                {
                    ret = (int)BatchModeSupport.TriggerZMXImportMode(arg);
                }
                catch (Exception ex)
                {
                    ((ILogMessages)Globals.DataDisplay).LogError("A problem occurred: " + ex.Message);
                    // Any exception from the import is logged and mapped to this exit code rather
                    // than ending the process.
                    ret = (int)ZemaxExitCode.UnkownExportError;
                }
            }
            
            return ret;
        }
    }
}
