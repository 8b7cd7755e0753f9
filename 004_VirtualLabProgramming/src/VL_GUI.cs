using System;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;

using VirtualLabAPI.Core;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.Propagation;
using VirtualLabAPI.UI.BasicUI;
using VirtualLabAPI.UI.DataVisualization._2DView;

namespace VirtualLab.Programming
{
    /// <summary>
    /// Simplifications for Open Source Programming in VirtualLab Fusion.
    /// </summary>
    public static class VL_GUI
    {
        /// <summary>
        /// Gets the last active field document.
        /// </summary>
        /// <returns>The last active field document, or null if no document is available.</returns>
        public static ComplexAmplitude GetLastActiveField(int index = 0)
        {
            // The cast is a reference cast; a null from the history passes through as null, which
            // matches the documented return value.
            return (ComplexAmplitude)Globals.ActiveDocumentHistory.GetLastDocument(index: index, types: DocumentFilter.ComplexAmplitude_Homogeneous | DocumentFilter.ComplexAmplitude_Inhomogeneous);
        }

        /// <summary>
        /// Gets the last active fields set document.
        /// </summary>
        /// <returns>The last active fields set document, or null if no document is available.</returns>
        public static HarmonicFieldsSet GetLastActiveFieldsSet(int index = 0)
        {
            return (HarmonicFieldsSet)Globals.ActiveDocumentHistory.GetLastDocument(index: index, types: DocumentFilter.C_HarmonicFieldsSet);
        }

        /// <summary>
        /// Gets the last active data array 1D document.
        /// </summary>
        /// <returns>The last active data array 1D document, or null if no document is available.</returns>
        public static DataArray1D GetLastActiveDataArray1D(int index = 0)
        {
            return (DataArray1D)Globals.ActiveDocumentHistory.GetLastDocument(index: index, types: DocumentFilter.DataArray1D_Complex | DocumentFilter.DataArray1D_Real);
        }

        /// <summary>
        /// Gets the last active data array 2D document.
        /// </summary>
        public static DataArray2D GetLastActiveDataArray2D(int index = 0)
        {
            return (DataArray2D)Globals.ActiveDocumentHistory.GetLastDocument(index: index, types: DocumentFilter.DataArray2D_Complex | DocumentFilter.DataArray2D_Real);
        }

        /// <summary>
        /// Gets the last active ray distribution document.
        /// </summary>
        /// <returns>The last active ray distribution document, or null if no document is available.</returns>
        public static RayDistribution GetLastActiveRayDistribution(int index = 0)
        {
            return (RayDistribution)Globals.ActiveDocumentHistory.GetLastDocument(index: index, types: DocumentFilter.RayDistribution);
        }

        /// <summary>
        /// Prompts the user to select an open field document from the sequential mode document history.
        /// </summary>
        /// <param name="caption">The caption for the dialog.</param>
        /// <returns>The selected field document, or null if none is selected.</returns>
        public static ComplexAmplitude SelectOpenField(string caption = "Select Field")
        {
            // Field tracing detector documents are also offered, and the result is cast to
            // ComplexAmplitude; the out value from the dialog is discarded.
            return (ComplexAmplitude)Globals.ActiveDocumentHistory.BrowseLastDocuments(DocumentFilter.C_ComplexAmplitude | DocumentFilter.C_FieldTracingDataDetector, out _, caption);
        }

        /// <summary>
        /// Prompts the user to select an open transmission document from the sequential mode document history.
        /// </summary>
        /// <param name="caption">The caption for the dialog.</param>
        /// <returns>The selected transmission document, or null if none is selected.</returns>
        public static ComplexAmplitude SelectOpenTransmission(string caption = "Select Transmission")
        {
            // The filter differs from SelectOpenField only in using transmission documents instead
            // of general complex amplitudes.
            return (ComplexAmplitude)Globals.ActiveDocumentHistory.BrowseLastDocuments(DocumentFilter.C_ComplexAmplitudeTransmission | DocumentFilter.C_FieldTracingDataDetector, out _, caption);
        }

        /// <summary>
        /// Prompts the user to select an open field set document from the sequential mode document history.
        /// </summary>
        /// <param name="caption">The caption for the dialog.</param>
        /// <returns>The selected field set, or null if none is selected.</returns>
        public static HarmonicFieldsSet SelectOpenFieldsSet(string caption = "Select Fields Set")
        {
            return (HarmonicFieldsSet)Globals.ActiveDocumentHistory.BrowseLastDocuments(DocumentFilter.C_HarmonicFieldsSet, out _, caption);
        }

        /// <summary>
        /// Prompts the user to select an open data array 1D from the sequential mode document history.
        /// </summary>
        /// <param name="caption">The caption for the dialog.</param>
        /// <returns>The selected data array 1D, or null if none is selected.</returns>
        public static DataArray1D SelectOpenDataArray1D(string caption = "Select Data Array 1D")
        {
            return (DataArray1D)Globals.ActiveDocumentHistory.BrowseLastDocuments(DocumentFilter.DataArray1D_Complex | DocumentFilter.DataArray1D_Real, out _, caption);
        }

        /// <summary>
        /// Prompts the user to select an open data array 2D from the sequential mode document history.
        /// </summary>
        /// <param name="caption">The caption for the dialog.</param>
        /// <returns>The selected data array 2D, or null if none is selected.</returns>
        public static DataArray2D SelectOpenDataArray2D(string caption = "Select Data Array 2D")
        {
            return (DataArray2D)Globals.ActiveDocumentHistory.BrowseLastDocuments(DocumentFilter.DataArray2D_Complex | DocumentFilter.DataArray2D_Real, out _, caption);
        }

        /// <summary>
        /// Posts a document to be shown in the last active data display tab within the VirtualLab GUI (restarting the opening dialog before, if it has been closed).
        /// </summary>
        /// <param name="document">Document to show.</param>
        /// <param name="windowCaption">Window caption for the document dialog. If left to empty string, the document title is used.</param>
        public static void ShowDocument(IDocument document, string windowCaption = "")
        {
            // An empty windowCaption makes the display use the document title.
            Globals.DataDisplay.ShowDocument(document: document, windowCaption: windowCaption);
        }

        /// <summary>
        /// Writes a message to the Message tab of the VirtualLab GUI.
        /// </summary>
        /// <param name="message">Message</param>
        public static void WriteToMessagesTab(string message)
        {
            Globals.DataDisplay.LogMessage(message: message);
        }

        /// <summary>
        /// Writes a message to the Message tab of the VirtualLab GUI.
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="addTimeStamp">Not evaluated; the message is written the same way in either case.</param>
        public static void WriteLineToMessagesTab(string message, bool addTimeStamp = false)
        {
            // Both branches make the same call, so addTimeStamp has no effect on the output.
            if (addTimeStamp)
                Globals.DataDisplay.LogMessage(message: message);
            else
                Globals.DataDisplay.LogMessage(message: message);
        }

        /// <summary>
        /// Prompts for complex number input.
        /// </summary>
        /// <param name="defaultValue">Default value. Defaults to 0, if left empty</param>
        /// <param name="dialogCaption">Dialog caption</param>
        /// <returns>Entered complex number if the user input is confirmed, NaN+i*NaN if not.</returns>
        public static Complex AskForComplex(Complex defaultValue = new Complex(), string dialogCaption = "Enter Complex Number")
        {
            // Create input dialog.
            FormInputComplex dialog = new FormInputComplex(dialogCaption, defaultValue, PhysicalProperty.UnknownUnit);
            // Show dialog.
            if (dialog.ShowDialog() == DialogResult.OK)
                return dialog.ComplexInput;
            // Catch invalid value, return none.
            else
                return new Complex(Double.NaN, Double.NaN);
        }

        /// <summary>
        /// Prompts for floating point number input.
        /// </summary>
        /// <param name="defaultValue">Default value. Defaults to 0.0, if left empty</param>
        /// <param name="dialogCaption">Dialog caption. Defaults to "Enter Floating Point Number", if left empty</param>
        /// <param name="name">Value name shown in field title. Defaults to "Value", if left empty</param>
        /// <param name="minimumValue">Minimum value</param>
        /// <param name="maximumValue">Maximum value</param>
        /// <param name="physicalProperty">Physical property</param>
        /// <returns>Entered floating point number if the user input is confirmed, NaN if not.</returns>
        public static Double AskForDouble(Double defaultValue = 0.0, string dialogCaption = "Enter Floating Point Number", string name = "Value", Double minimumValue = Double.NegativeInfinity, Double maximumValue = Double.PositiveInfinity, PhysicalProperty physicalProperty = 0)
        {
            // Create input dialog.
            var dialog = new FormInputVariable(dialogCaption, name, defaultValue, physicalProperty);
            // Bounds are set before ShowDialog so the dialog can enforce them while the user
            // edits; the defaults of negative and positive infinity leave the input unbounded.
            dialog.MinInputDoubleValue = minimumValue;
            dialog.MaxInputDoubleValue = maximumValue;
            // Cleared explicitly so fractional input is accepted and read back through
            // DoubleInput.
            dialog.RestrictToIntegerValue = false;
            // Show dialog.
            if (dialog.ShowDialog() == DialogResult.OK)
                return dialog.DoubleInput;
            // Catch invalid value, return none.
            else
                return Double.NaN;
        }

        /// <summary>
        /// Prompts for integer input.
        /// </summary>
        /// <param name="defaultValue">Default value. Defaults to 0, if left empty</param>
        /// <param name="dialogCaption">Dialog caption. Defaults to "Enter Integer", if left empty</param>
        /// <param name="name">Value name shown in field title. Defaults to "Value", if left empty</param>
        /// <returns>Entered integer number if the user input is confirmed, int.MinValue if not.</returns>
        public static int AskForInteger(int defaultValue = 0, string dialogCaption = "Enter Integer", string name = "Value")
        {
            // Create input dialog.
            var dialog = new FormInputVariable(dialogCaption, name, defaultValue);
            // Integer-only input is enforced by the dialog, so IntInput is read on OK;
            // int.MinValue serves as the cancel marker, so a caller cannot tell it apart from an
            // entered int.MinValue.
            dialog.RestrictToIntegerValue = true;
            // Show dialog.
            if (dialog.ShowDialog() == DialogResult.OK)
                return dialog.IntInput;
            // Catch invalid value, return none.
            else
                return int.MinValue;
        }

        /// <summary>
        /// Execute a Windows standard dialog in a thread-safe manner.
        /// </summary>
        /// <param name="dialog">Common dialog to be executed.</param> 
        public static DialogResult ShowWindowsStandardDialog(CommonDialog dialog)
        {
            // Define return object of the lambda expression.
            DialogResult dialogResult = DialogResult.None;
            // Use new thread to avoid StaThreadException.
            Thread thread = new Thread(() => { dialogResult = dialog.ShowDialog(); });
            // Execute thread in STA and wait until it is finished.
            thread.SetApartmentState(ApartmentState.STA);
            // SetApartmentState must be called before Start; a Windows common dialog needs an STA
            // thread, while the calling script thread may be MTA.
            thread.Start();
            // Join blocks the calling thread until the dialog closes, so dialogResult is read only
            // after the lambda has assigned it; without Join the method would return
            // DialogResult.None.
            thread.Join();
            // Return the dialogs’ return object.
            return dialogResult;           
        }

        /// <summary>
        /// Creates an animation from a data array and shows it.
        /// </summary>
        /// <param name="dataArray">Data array for which to display the animation.</param>
        /// <param name="fieldQuantity">Field quantity to show in the animation.</param>
        /// <param name="colorLookupTable">Color lookup table. If null, respective VirtualLab Fusion global default is chosen.</param>
        /// <param name="relativeThresholdForPhaseArtifacts">Relative threshold for phase artifact removal. If threshold is exceeded, a jump of 2π to the previous phase value is applied.</param>
        public static void CreateAnimationFromDataArray(DataArray2D dataArray, FieldQuantity fieldQuantity = FieldQuantity.Intensity, PredefinedColorLookupTableType? colorLookupTable = null, double relativeThresholdForPhaseArtifacts = 0.0)
        {
            // Create animation.
            ColorLookUpTableForDataView2D clut;
            // A caller-supplied table takes precedence; otherwise the global default table is
            // indexed by the numeric value of fieldQuantity, so the enum order must match the
            // order of DefaultColorLookupTables.
            if (colorLookupTable != null)
                clut = ColorLookUpTableForDataView2D.GetPredefinedCLUT((PredefinedColorLookupTableType)colorLookupTable);
            else
                clut = Globals.DefaultColorLookupTables[(int)fieldQuantity];
            // The single array is wrapped in a one-element array because the calculation takes a
            // sequence of frames; the view resolution equals the data point counts, so one data
            // point maps to one pixel, e.g. 512 x 256 points give a 512 x 256 bitmap.
            Document animation = VirtualLabAPI.UI.DataVisualization._2DView.ViewSupport_BitmapCalculation.CalculateAnimationFromDataArrays2D(new DataArray2D[]
            {
                dataArray,
            },
            fieldQuantity: fieldQuantity,
            colorLookUpTable: clut,
            viewResolution: new Size(width: dataArray.NoOfDataPoints_X, height: dataArray.NoOfDataPoints_Y),
            relativeThresholdForPhaseArtifacts: relativeThresholdForPhaseArtifacts);

            // Display animation.
            ShowDocument(document: animation, windowCaption: "Animation created from Data Array");
        }
    }
}
