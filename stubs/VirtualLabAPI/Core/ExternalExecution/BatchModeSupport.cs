// Stand-in for the host program's batch modes (VirtualLabAPI.Core.ExternalExecution.BatchModeSupport):
// documents in the binary format are rewritten as XML, and .zmx files are read without Zemax OpticStudio.
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.ExportImport.Zemax;
using VirtualLabAPI.Core.VLCopyProtection;

namespace VirtualLabAPI.Core.ExternalExecution
{
    /// <summary>Runs the modes of the converter program.</summary>
    public static class BatchModeSupport
    {
        /// <summary>
        /// Reads each named document with the binary formatter and writes it as XML ("NAME.xml",
        /// beside the document or in the output folder).
        /// </summary>
        public static void TriggerConvertMode(CommandLineArguments arguments)
        {
            foreach (string fileName in arguments.FileNames)
            {
                try
                {
                    object document;
                    using (var input = File.OpenRead(fileName))
                        document = new BinaryFormatter().Deserialize(input);
                    string target = OutputFile(arguments, fileName, Path.GetFileName(fileName) + ".xml");
                    using (var output = File.Create(target))
                        new NetDataContractSerializer().WriteObject(output, document);
                    Globals.DataDisplay.LogMessage("Converted " + fileName + " (" + document.GetType().Name + ") to " + target);
                }
                catch (Exception ex) when (ex is IOException || ex is SerializationException || ex is UnauthorizedAccessException
                                           || ex.GetBaseException() is VirtualLabLicenseException)
                {
                    // A licence-gated document refuses to load; the formatter may wrap that refusal.
                    Globals.DataDisplay.LogError("Could not convert " + fileName + ": " + ex.GetBaseException().Message);
                }
            }
        }

        /// <summary>Imports the named .zmx file and saves the setup built from it ("NAME.xml").</summary>
        public static ZemaxExitCode TriggerZMXImportMode(CommandLineArguments arguments)
        {
            if (!File.Exists(arguments.ZmxFileName))
            {
                Globals.DataDisplay.LogError("The file " + arguments.ZmxFileName + " does not exist.");
                return ZemaxExitCode.FileNotFound;
            }
            ZemaxLensSystem system = ZemaxLensSystem.ReadZmx(arguments.ZmxFileName);
            if (system.Surfaces.Count == 0)
            {
                Globals.DataDisplay.LogError("The file " + arguments.ZmxFileName + " holds no surface.");
                return ZemaxExitCode.NoSurfacesFound;
            }
            string target = arguments.OutputPath != "" ? arguments.OutputPath : Path.ChangeExtension(arguments.ZmxFileName, ".xml");
            system.Save(target);
            Globals.DataDisplay.LogMessage("Imported " + system.Surfaces.Count + " surfaces from " + arguments.ZmxFileName + " to " + target);
            return ZemaxExitCode.Success;
        }

        static string OutputFile(CommandLineArguments arguments, string input, string name)
        {
            string folder = arguments.OutputPath != "" ? arguments.OutputPath : Path.GetDirectoryName(Path.GetFullPath(input));
            return Path.Combine(folder, name);
        }
    }
}
