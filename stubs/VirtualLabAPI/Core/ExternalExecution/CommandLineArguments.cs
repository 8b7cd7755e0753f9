// Stand-in for the host program's command-line parser of its batch programs
// (VirtualLabAPI.Core.ExternalExecution.CommandLineArguments).
using System;
using System.Collections.Generic;
using VirtualLabAPI.Core.ExportImport.Zemax;

namespace VirtualLabAPI.Core.ExternalExecution
{
    /// <summary>
    /// Parses "-convert FILE [FILE ...]", "-zmx FILE.zmx" and "-out PATH" (an output folder for convert
    /// mode, the output file for the Zemax import).
    /// </summary>
    public class CommandLineArguments
    {
        /// <summary>True when documents are to be converted.</summary>
        public bool ConvertMode { get; private set; }

        /// <summary>The Zemax import to run; None when the arguments ask for none.</summary>
        public ZemaxImportMode ZmxImportMode { get; private set; } = ZemaxImportMode.None;

        /// <summary>The documents to convert.</summary>
        public List<string> FileNames { get; } = new List<string>();

        /// <summary>The .zmx file to import.</summary>
        public string ZmxFileName { get; private set; }

        /// <summary>Where results are written; empty for beside the input.</summary>
        public string OutputPath { get; private set; } = "";

        public CommandLineArguments(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i].ToLowerInvariant())
                {
                    case "-convert":
                        ConvertMode = true;
                        break;
                    case "-zmx":
                        ZmxImportMode = ZemaxImportMode.LensSystem;
                        ZmxFileName = NextValue(args, ref i);
                        break;
                    case "-out":
                        OutputPath = NextValue(args, ref i);
                        break;
                    default:
                        FileNames.Add(args[i]);
                        break;
                }
            }
        }

        static string NextValue(string[] args, ref int i)
        {
            if (i + 1 >= args.Length)
                throw new ArgumentException("Missing value after " + args[i]);
            return args[++i];
        }
    }
}
