// Stand-in for the host program's Zemax import (VirtualLabAPI.Core.ExportImport.Zemax). The real import
// drives Zemax OpticStudio; this one reads the lens file's own lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;

namespace VirtualLabAPI.Core.ExportImport.Zemax
{
    /// <summary>What the converter imports from a .zmx file.</summary>
    public enum ZemaxImportMode
    {
        None,
        LensSystem
    }

    /// <summary>Result of a Zemax import, returned as the converter's exit code.</summary>
    public enum ZemaxExitCode
    {
        Success = 0,
        FileNotFound = 1,
        NoSurfacesFound = 2,
        UnkownExportError = 3
    }

    /// <summary>One surface of an imported lens system.</summary>
    [DataContract]
    public class ZemaxSurface
    {
        /// <summary>Curvature in 1/mm (CURV).</summary>
        [DataMember] public double Curvature;
        /// <summary>Distance to the next surface in mm (DISZ); infinite for an object at infinity.</summary>
        [DataMember] public double Thickness;
        /// <summary>Glass behind the surface (GLAS), empty for air.</summary>
        [DataMember] public string Glass = "";
    }

    /// <summary>The optical setup built from a .zmx lens file.</summary>
    [DataContract]
    public class ZemaxLensSystem
    {
        [DataMember] public string Name = "";
        [DataMember] public List<ZemaxSurface> Surfaces = new List<ZemaxSurface>();

        /// <summary>Reads the SURF, CURV, DISZ and GLAS lines of a .zmx file.</summary>
        public static ZemaxLensSystem ReadZmx(string fileName)
        {
            var system = new ZemaxLensSystem();
            ZemaxSurface current = null;
            foreach (string rawLine in File.ReadAllLines(fileName))
            {
                string[] words = rawLine.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                switch (words[0])
                {
                    case "NAME":
                        system.Name = rawLine.Trim().Substring(4).Trim();
                        break;
                    case "SURF":
                        current = new ZemaxSurface();
                        system.Surfaces.Add(current);
                        break;
                    case "CURV":
                    case "DISZ":
                    case "GLAS":
                        if (current == null || words.Length < 2)
                            throw new FormatException("Line outside a surface or without value: " + rawLine.Trim());
                        if (words[0] == "GLAS")
                            current.Glass = words[1];
                        else
                        {
                            double value = words[1] == "INFINITY" ? double.PositiveInfinity : double.Parse(words[1], CultureInfo.InvariantCulture);
                            if (words[0] == "CURV")
                                current.Curvature = value;
                            else
                                current.Thickness = value;
                        }
                        break;
                }
            }
            return system;
        }

        /// <summary>Writes the setup as XML.</summary>
        public void Save(string fileName)
        {
            using (var stream = File.Create(fileName))
                new DataContractSerializer(typeof(ZemaxLensSystem)).WriteObject(stream, this);
        }
    }
}
