// Stand-in for the host program's global state (VirtualLabAPI.Core.Common.Globals): the message
// display writes to the console (a shown document as one line with its size), folders point at this
// machine's temp and user folders; preference settings, the document history and the main window.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.UI.DataVisualization._2DView;
using VirtualLabAPI.UI.ViewSettings_SaveAndLoad;

namespace VirtualLabAPI.Core.Common
{
    /// <summary>The host program's globals.</summary>
    public static class Globals
    {
        static DataDisplay _dataDisplay = new DataDisplay();
        static GlobalDefaults _defaults = new GlobalDefaults();
        static DocumentHistory _history = new DocumentHistory();
        static FormMainAccess _formMain = new FormMainAccess();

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

        /// <summary>The preference settings.</summary>
        public static GlobalDefaults Defaults { get { return _defaults; } }

        /// <summary>Digits shown for numbers; the same setting as Defaults.DigitPrecision.</summary>
        public static int DefaultDigitPrecision { get { return _defaults.DigitPrecision; } }

        /// <summary>Colour tables of 2D views per field quantity; the same tables as Defaults.ColorLookupTables.</summary>
        public static ColorLookUpTableForDataView2D[] DefaultColorLookupTables { get { return _defaults.ColorLookupTables; } }

        /// <summary>Documents shown or opened, most recent first.</summary>
        public static DocumentHistory ActiveDocumentHistory { get { return _history; } }

        /// <summary>The host's main window.</summary>
        public static FormMainAccess AccessFormMain { get { return _formMain; } }
    }

    /// <summary>The preference settings of the host program.</summary>
    public class GlobalDefaults
    {
        /// <summary>Significant digits shown for numbers.</summary>
        public int DigitPrecision { get; set; } = 6;

        /// <summary>Wavelength of new fields (532 nm).</summary>
        public double Wavelength { get; set; } = 532e-9;

        /// <summary>Relative width of the smooth edge of apertures.</summary>
        public double RelativeEdgeWidth { get; set; } = 0.05;

        /// <summary>Relative deviation accepted by automatic propagation.</summary>
        public double DeviationThreshold { get; set; } = 0.1;

        /// <summary>Portion of the power kept when a field size is estimated (99.9 %).</summary>
        public double PowerPortionFieldSizeEstimation { get; set; } = 0.999;

        /// <summary>Precision of new fields.</summary>
        public PrecisionMode Precision { get; set; } = PrecisionMode.Double;

        /// <summary>Colour table of 2D views per field quantity (indexed by the quantity's number).</summary>
        public ColorLookUpTableForDataView2D[] ColorLookupTables { get; } = Array.ConvertAll((FieldQuantity[])Enum.GetValues(typeof(FieldQuantity)),
            q => ColorLookUpTableForDataView2D.GetPredefinedCLUT(q == FieldQuantity.Phase_rad ? PredefinedColorLookupTableType.Cyclic : PredefinedColorLookupTableType.Rainbow));

        /// <summary>Colour of undefined data in 2D views.</summary>
        public System.Drawing.Color ColorUndefinedData_2D { get; set; } = System.Drawing.Color.Gray;
    }

    /// <summary>The host's main window; shows a wait cursor while busy.</summary>
    public class FormMainAccess
    {
        public void HourGlass(bool on)
        {
            foreach (Form form in Application.OpenForms)
                form.UseWaitCursor = on;
        }
    }

    /// <summary>The host's display of messages and documents; this stand-in writes to the console.</summary>
    public class DataDisplay : Talletro.Infrastructure.Interfaces.ILogMessages, Wyrowski.Infrastructure.Interfaces.ILogMessages
    {
        public void LogMessage(string message) { Console.WriteLine(message); }

        public void LogWarning(string message) { Console.WriteLine("Warning: " + message); }

        public void LogError(string message) { Console.WriteLine("Error: " + message); }

        /// <summary>Shows a document: writes one line naming it and its size, and enters it into the history.</summary>
        public void ShowDocument(object document, string windowCaption = "", bool activate = true, ListOfSavedViewSettings viewSettings = null)
        {
            if (document == null)
            {
                LogError("No document to show.");
                return;
            }
            string name = string.IsNullOrEmpty(windowCaption) ? document.GetType().Name : windowCaption;
            Globals.ActiveDocumentHistory.Add(document, name);
            Console.WriteLine("Document \"" + name + "\" (" + document.GetType().Name + ", " + SizeOf(document) + ")");
        }

        /// <summary>Shows a document under its type name.</summary>
        public void ShowDocument(object document, bool activate)
        {
            ShowDocument(document, "", activate);
        }

        /// <summary>The size of a document as shown: its sampling, its data points or its number of entries.</summary>
        public static string SizeOf(object document)
        {
            if (document is ImageDocument)
                return document.ToString();
            if (document is System.Drawing.Image image)
                return image.Width + " x " + image.Height + " pixels";
            foreach (var (names, unit) in new[] { ("SamplingPoints", " sampling points"), ("NoOfDataPoints_X|NoOfDataPoints_Y", " data points"),
                ("NoOfDataPoints", " data points"), ("Count", " entries"), ("Length", " entries") })
            {
                string[] parts = names.Split('|');
                object[] values = Array.ConvertAll(parts, p => document.GetType().GetProperty(p, BindingFlags.Public | BindingFlags.Instance)?.GetValue(document, null));
                if (Array.TrueForAll(values, v => v != null))
                    return string.Join(" x ", Array.ConvertAll(values, v => v.ToString())) + unit;
            }
            return "no size";
        }
    }
}
