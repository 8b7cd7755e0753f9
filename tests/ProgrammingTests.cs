using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VirtualLab.Programming;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.UI.BasicUI;
using VirtualLabAPI.UI.DataVisualization._2DView;
using Xunit;

namespace VirtualLab.Tests
{
    /// <summary>The Programming library's own jobs: strings, log files, text import, bitmaps, documents, GUI, geometry.</summary>
    public class ProgrammingTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own folder. Dispose
        /// deletes the folder recursively.
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), "programming-tests-" + Guid.NewGuid().ToString("N"));

        public ProgrammingTests() { Directory.CreateDirectory(_folder); }

        public void Dispose() { Directory.Delete(_folder, true); }

        string WriteFile(string name, params string[] lines)
        {
            string file = Path.Combine(_folder, name);
            File.WriteAllLines(file, lines);
            return file;
        }

        /// <summary>Runs the action on the next modal dialog once it is open (a timer of this thread's message loop).</summary>
        static void WhenDialogOpens<TForm>(Action<TForm> action) where TForm : Form
        {
            // A Windows Forms timer ticks on this thread's message loop, and the modal loop of
            // ShowDialog keeps pumping it. This is why the timer must be started before the call
            // that opens the dialog: that call blocks until the dialog closes.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Ticks that come before the dialog is shown find nothing and return, so the wait
                // keeps going. LastOrDefault takes the most recently opened modal form of the
                // type.
                TForm form = Application.OpenForms.OfType<TForm>().LastOrDefault(f => f.Modal && f.Visible);
                if (form == null) return;
                // Stop and dispose before running the action, so that a later tick cannot run it a
                // second time while the action is still clicking buttons or closing the form.
                timer.Stop();
                timer.Dispose();
                action(form);
            };
            timer.Start();
        }

        // P1 ---------------------------------------------------------------------------------------------

        [Fact]
        public void P1_StringsShowDigitsUnitsAndComment()
        {
            Assert.Equal("1,234,567", VL_Strings.ToString(1234567, true));
            Assert.Equal("-42", VL_Strings.ToString(-42));
            Assert.Equal("532 nm", VL_Strings.ToString(5.32e-7, PhysicalProperty.Length, 3));
            Assert.Equal("3.14159", VL_Strings.ToString(Math.PI));
            // This is a process-wide setting. The finally block restores 6 because other tests
            // expect the default six significant digits, as "3.14159" does above.
            Globals.Defaults.DigitPrecision = 3;                     // Globals.DefaultDigitPrecision reads the same setting
            try { Assert.Equal("3.14", VL_Strings.ToString(Math.PI)); }
            finally { Globals.Defaults.DigitPrecision = 6; }
            Assert.Equal("1.5 - 2i", VL_Strings.ToString(new Complex(1.5, -2), PhysicalProperty.None, 3));
            Assert.Equal("2 ∠ 90°", VL_Strings.ToString(new Complex(0, 2), PhysicalProperty.None, 3, ComplexToStringConversionFormat.DecimalMagnitudeAndAngle));
            var radius = new PhysicalValue(0.0025, PhysicalProperty.Length, "Radius");
            Assert.Equal("2.5 mm", VL_Strings.ToString(radius, 3));
            Assert.Equal("0.0025", VL_Strings.ToString(radius, 3, showPhysicalUnits: false));
            Assert.Equal("Radius of 2.5 mm", VL_Strings.ToString(radius, 3, prependComment: true));
            var amplitude = new PhysicalValueComplex(new Complex(3e-3, 4e-3), PhysicalProperty.Length, "Shift");
            Assert.Equal("Shift of (3 + 4i) mm", VL_Strings.ToString(amplitude, 2, true, true));
            Assert.Equal("0.003 + 0.004i", VL_Strings.ToString(amplitude, 2, showPhysicalUnits: false));
        }

        // P2 ---------------------------------------------------------------------------------------------

        [Fact]
        public void P2_LogFileLinesAreAppendedAndReadBack()
        {
            string log = Path.Combine(_folder, "run.log");
            VL_Files.WriteToLogFile(log, "a = ");
            VL_Files.WriteLineToLogFile(log, "1");
            VL_Files.WriteLineToLogFile(log, "b = 2");
            VL_Files.WriteToLogFile(log, "end");

            Assert.Equal(3, VL_Files.NumberOfLines(log));
            Assert.Equal("a = 1", VL_Files.ReadLine(log, 1));
            Assert.Equal("b = 2", VL_Files.ReadLine(log, 2));
            Assert.Equal("end", VL_Files.ReadLine(log, 3));
            // Line numbers start at 1, and 0 is rejected.
            Assert.Throws<ArgumentException>(() => VL_Files.ReadLine(log, 0));
        }

        // P3 ---------------------------------------------------------------------------------------------

        [Fact]
        public void P3_HarmonicFieldTakesColumnsAsXAndRowsAsY()
        {
            // The comment line, the blank line and the trailing "# last row" are dropped. This
            // leaves 3 columns (x) and 2 rows (y), so field[1, 0] is 2 and field[2, 1] is 6.
            string file = WriteFile("field.txt", "# amplitude", "1 2 3", "", "4 5 6   # last row");

            ComplexAmplitude field = VL_Files.ImportTextFileIntoHarmonicField(file, 633e-9);

            Assert.Equal(new Vector(3, 2), field.SamplingPoints);
            Assert.Equal(2.0, field[1, 0].Re);
            Assert.Equal(6.0, field[2, 1].Re);
            Assert.Equal(633e-9, field.Wavelength);
        }

        [Fact]
        public void P3_ComplexFieldWithOwnSeparatorsAndComplexValues()
        {
            // Every line starts with 2 characters to skip ("xx"). Comments start with "//",
            // columns split on ";", the decimal mark is "," and the thousands mark is "'". So
            // "1'000,5" gives 1000.5, "3,25e-1" gives 0.325 and "-i" gives 0 - 1i.
            string file = WriteFile("complex.txt", "xx// header", "xx1'000,5;2+1i", "xx-i;3,25e-1");

            ComplexField field = VL_Files.ImportTextFileIntoComplexField(file, true, -1, -1, 2, "//", ";", ",", "'", out var combinations);

            Assert.Equal(new Complex(1000.5, 0), field[0, 0]);
            Assert.Equal(new Complex(2, 1), field[1, 0]);
            Assert.Equal(new Complex(0, -1), field[0, 1]);
            Assert.Equal(new Complex(0.325, 0), field[1, 1]);
            Assert.Contains((true, (bool?)true, (bool?)false, (bool?)null, 1), combinations);
        }

        [Fact]
        public void P3_DataArray1DInColumnsWithCodedCoordinates()
        {
            // The first column holds the coordinates 0, 1 and 3. Each of the two remaining columns
            // is one data subset, which is why DimensionalityOfData is 2.
            string file = WriteFile("columns.txt", "0 1 10", "1 2 20", "3 4 40");

            var data = (DataArray1D)VL_Files.ImportTextFileIntoDataArray(file, coordinatesAreCodedInData: true, prefer2Dover1D: false);

            Assert.Equal(2, data.DimensionalityOfData);
            Assert.Equal(3, data.NoOfDataPoints);
            Assert.Equal(3.0, data.CoordinateOfDataPointIndex(2).Value);
            Assert.Equal(4.0, data.Data[0][2].Re);
            Assert.Equal(20.0, data.Data[1][1].Re);
            Assert.False(data.IsComplex);
        }

        [Fact]
        public void P3_DataArray1DInRowsEquidistantAndCentred()
        {
            // Each row is one subset of 4 points centred on zero. The first coordinate is -(4 - 1)
            // / 2 * 0.5 = -0.75.
            string file = WriteFile("rows.txt", "1 2 3 4", "5 6 7 8");

            var data = (DataArray1D)VL_Files.ImportTextFileIntoDataArray(file, samplingDistanceX: 0.5, prefer2Dover1D: false,
                expect1DOrGridlessDataInColumns: false, typeOfDA: PhysicalMeaningType.RelativeIntensity);

            Assert.Equal(2, data.DimensionalityOfData);
            Assert.Equal(4, data.NoOfDataPoints);
            Assert.Equal(-0.75, data.CoordinateOfDataPointIndex(0).Value, 12);
            Assert.Equal(0.5, data.SamplingDistance);
            Assert.Equal(7.0, data.Data[1][2].Re);
            Assert.Equal(PhysicalMeaningType.RelativeIntensity, data.PhysicalMeaning.Type);
        }

        [Fact]
        public void P3_DecreasingCodedCoordinatesAreImportedInIncreasingOrder()
        {
            // The first row holds the coordinates 3, 2, 1. They are reversed to 1, 2, 3 and the
            // data is reversed with them, so 10 goes with 1 and 30 with 3.
            string file = WriteFile("decreasing.txt", "3 2 1", "30 20 10");

            var data = (DataArray1D)VL_Files.ImportTextFileIntoDataArray(file, coordinatesAreCodedInData: true, prefer2Dover1D: false,
                expect1DOrGridlessDataInColumns: false);

            Assert.Equal(1, data.DimensionalityOfData);
            Assert.Equal(1.0, data.CoordinateOfDataPointIndex(0).Value);
            Assert.Equal(3.0, data.CoordinateOfDataPointIndex(2).Value);
            Assert.Equal(10.0, data.Data[0][0].Re);
            Assert.Equal(30.0, data.Data[0][2].Re);
        }

        [Fact]
        public void P3_DataArray2DEquidistantAndWithCoordinates()
        {
            string plain = WriteFile("plain.txt", "1 2 3", "4 5 6");
            // Centred sampling gives a first x of -(3 - 1) / 2 * 2 = -2 and a first y of -(2 - 1)
            // / 2 * 3 = -1.5.
            var equidistant = (DataArray2D)VL_Files.ImportTextFileIntoDataArray(plain, samplingDistanceX: 2, samplingDistanceY: 3);
            Assert.Equal(3, equidistant.NoOfDataPoints_X);
            Assert.Equal(2, equidistant.NoOfDataPoints_Y);
            Assert.Equal(-2.0, equidistant.CoordinateOfFirstDataPoint_X);
            Assert.Equal(-1.5, equidistant.CoordinateOfFirstDataPoint_Y);
            Assert.Equal(6.0, equidistant.Data[0][2, 1].Re);

            // The leading 0 is the corner cell. The x values 30, 20, 10 are sorted to 10, 20, 30
            // with a spacing of 10, and the y values 1 and 2 come from the first column. After the
            // x reversal, the row "3 2 1" gives 1 at x = 10, and the row "6 5 4" gives 6 at x =
            // 30.
            string coded = WriteFile("coded.txt", "0 30 20 10", "1 3 2 1", "2 6 5 4");
            var withCoordinates = (DataArray2D)VL_Files.ImportTextFileIntoDataArray(coded, coordinatesAreCodedInData: true);
            Assert.Equal(3, withCoordinates.NoOfDataPoints_X);
            Assert.Equal(10.0, withCoordinates.CoordinateOfFirstDataPoint_X);
            Assert.Equal(10.0, withCoordinates.SamplingDistance_X, 12);
            Assert.Equal(1.0, withCoordinates.CoordinateOfFirstDataPoint_Y);
            Assert.Equal(1.0, withCoordinates.Data[0][0, 0].Re);
            Assert.Equal(6.0, withCoordinates.Data[0][2, 1].Re);
        }

        [Fact]
        public void P3_GridlessDataKeepsPointCoordinates()
        {
            // The first two columns are the x and y of each point, and the last two columns are
            // two subsets. Coordinates is indexed as [axis, point].
            string file = WriteFile("points.txt", "0.5 1 7 70", "2 -1 8 80");

            var data = (DataArrayGridLess)VL_Files.ImportTextFileIntoDataArray(file, preferGriddedOverGridless: false);

            Assert.Equal(2, data.DimensionalityOfData);
            Assert.Equal(2, data.NoOfDataPoints);
            Assert.Equal(2.0, data.Coordinates[0, 1].Re);
            Assert.Equal(-1.0, data.Coordinates[1, 1].Re);
            Assert.Equal(80.0, data.Data[1][1].Re);
        }

        [Fact]
        public void P3_ChromaticFieldsSetsAndTheirCheckedMistakes()
        {
            string file = WriteFile("spectrum.txt", "1 2 3", "4 5 6");

            ChromaticFieldsSet set2D = VL_Files.ImportTextFileIntoChromaticFieldsSet(file, 550e-9);
            Assert.Equal(new List<double> { 550e-9 }, set2D.Wavelengths);
            Assert.Equal(5.0, set2D.Stored2DDataSets.Data[0][1, 1].Re);

            // The three wavelengths are matched to the three columns, so Data[2] holds the third
            // column.
            ChromaticFieldsSet_1D set1D = VL_Files.ImportTextFileIntoChromaticFieldsSet1D(file, new List<double> { 450e-9, 550e-9, 650e-9 });
            Assert.Equal(3, set1D.StoredDataSets.DimensionalityOfData);
            Assert.Equal(6.0, ((DataArray1D)set1D.StoredDataSets).Data[2][1].Re);

            // Giving two wavelengths for three columns is reported on the console and gives null.
            string output = PropagationTests.CaptureConsole(() => Assert.Null(VL_Files.ImportTextFileIntoChromaticFieldsSet1D(file, new List<double> { 450e-9, 550e-9 })));
            Assert.Contains("Wrong number of wavelengths given. Expected: 3 vs. given: 2", output);
        }

        [Fact]
        public void P3_EmptyColumnSeparatorSeparatesAutomatically_BadTableIsLoggedAndGivesNull()
        {
            // With an empty separator, ";", tabs and spaces all split columns.
            string mixed = WriteFile("mixed.txt", "1;2", "3\t 4");
            Assert.Equal(4.0, VL_Files.ImportTextFileIntoHarmonicField(mixed, 1e-6, columnSeparator: "")[1, 1].Re);
            Assert.Equal(2.0, ((DataArray2D)VL_Files.ImportTextFileIntoDataArray(mixed, columnSeparator: "")).Data[0][1, 0].Re);

            // The reported line number starts at 1.
            string file = WriteFile("bad.txt", "1 2", "3 4 5");
            string output = PropagationTests.CaptureConsole(() => Assert.Null(VL_Files.ImportTextFileIntoDataArray(file)));
            Assert.Contains("Line 2 has 3 values, expected 2", output);
        }

        [Fact]
        public void ImportLayoutsFollowTheTableShape()
        {
            string coded = WriteFile("layout.txt", "0 10 20 30", "1 5 6 7", "2 8 9 10");
            ComplexField table = VL_Files.ImportTextFileIntoComplexField(coded, false, -1, -1, 0, "#", " ", ".", "", out var layouts);
            Assert.Equal(new Vector(4, 3), table.SamplingPoints);                              // text columns along x, rows along y
            Assert.Contains((true, (bool?)true, (bool?)true, (bool?)null, 1), layouts);       // x in first row, y in first column
            Assert.Contains((false, (bool?)true, (bool?)true, (bool?)true, 3), layouts);      // coordinates in first column
            Assert.Contains((false, (bool?)true, (bool?)true, (bool?)false, 2), layouts);     // coordinates in first row
            Assert.Contains((false, (bool?)false, (bool?)null, (bool?)true, 2), layouts);     // gridless x, y, 2 subsets
            Assert.Contains((false, (bool?)false, (bool?)null, (bool?)false, 1), layouts);

            // First column 3, 1, 2 and first row 3, 1, 5.
            string unordered = WriteFile("unordered.txt", "3 1 5", "1 2 6", "2 0 7");
            VL_Files.ImportTextFileIntoComplexField(unordered, false, -1, -1, 0, "#", " ", ".", "", out layouts);
            Assert.DoesNotContain(layouts, l => !l.Item1 && l.Item3 == true);                 // neither first column nor first row is monotonic
            Assert.Contains((true, (bool?)true, (bool?)true, (bool?)null, 1), layouts);

            string small = WriteFile("small.txt", "1 2", "3 4");
            VL_Files.ImportTextFileIntoComplexField(small, false, -1, -1, 0, "#", " ", ".", "", out layouts);
            Assert.DoesNotContain(layouts, l => l.Item2 == false);                             // too few entries for x, y and data
            Assert.Contains((false, (bool?)true, (bool?)false, (bool?)true, 2), layouts);
        }

        [Fact]
        public void ImportRowRangeTakesMinusOneAsFileStartOrEndAndNeedsOrder()
        {
            string file = WriteFile("rows4.txt", "1 1", "2 2", "3 3", "4 4");

            // Rows are counted from 0 and both ends are included, so 1..2 takes "2 2" and "3 3".
            ComplexField band = VL_Files.ImportTextFileIntoComplexField(file, false, 1, 2, 0, "#", " ", ".", "", out _);
            Assert.Equal(new Vector(2, 2), band.SamplingPoints);
            Assert.Equal(2.0, band[0, 0].Re);
            Assert.Equal(3.0, band[1, 1].Re);

            // A start after the end falls back to all 4 rows. A start of -1 means the first row
            // and an end of -1 means the last, so -1..2 gives 3 rows, 2..-1 gives 2, and 3..3
            // gives 1.
            Assert.Equal(4, VL_Files.ImportTextFileIntoComplexField(file, false, 2, 1, 0, "#", " ", ".", "", out _).SamplingPoints.Y);
            Assert.Equal(3, VL_Files.ImportTextFileIntoComplexField(file, false, -1, 2, 0, "#", " ", ".", "", out _).SamplingPoints.Y);
            Assert.Equal(2, VL_Files.ImportTextFileIntoComplexField(file, false, 2, -1, 0, "#", " ", ".", "", out _).SamplingPoints.Y);
            Assert.Equal(1, VL_Files.ImportTextFileIntoComplexField(file, false, 3, 3, 0, "#", " ", ".", "", out _).SamplingPoints.Y);
        }

        // P4 ---------------------------------------------------------------------------------------------

        [Fact]
        public void P4_BitmapsAreReadAndRenderedFromData()
        {
            string png = Path.Combine(_folder, "ramp.png");
            // The grey levels along x are 0, 85, 170 and 255.
            using (var ramp = new Bitmap(4, 2))
            {
                for (int x = 0; x < 4; x++)
                    for (int y = 0; y < 2; y++)
                        ramp.SetPixel(x, y, Color.FromArgb(85 * x, 85 * x, 85 * x));
                ramp.Save(png, ImageFormat.Png);
            }
            var image = (ImageDocument)VL_Files.ImportBitmap(png);
            Assert.Equal(new Size(4, 2), image.Frames[0].Size);

            // Grey is mapped linearly onto 1..4, so 0 gives 1 and 170 gives 3.
            ComplexAmplitude amplitude = VL_Files.ImportGrayScaleBitmap(png, 1, 4);
            Assert.Equal(new Vector(4, 2), amplitude.SamplingPoints);
            Assert.Equal(1.0, amplitude[0, 0].Re, 6);
            Assert.Equal(3.0, amplitude[2, 1].Re, 6);
            // Grey 255 becomes a phase of π, which is stored as exp(iπ), so the real part is -1.
            ComplexAmplitude phase = VL_Files.ImportGrayScaleBitmap(png, 0, Math.PI, FieldQuantity.Phase_rad, wavelength: 1e-6);
            Assert.Equal(-1.0, phase[3, 0].Re, 6);
            Assert.Equal(1e-6, phase.Wavelength);

            var data = new DataArray2D(new ComplexFieldArray(amplitude.Field), null, new[] { "ramp" }, 1, 0, PhysicalProperty.Length, "x", 1, 0, PhysicalProperty.Length, "y");
            // The grey table scales the amplitude range 1..4 onto 0..255, so the value 2 lands
            // near 85. The range allows for rounding.
            Bitmap gray = VL_Files.CalculateBitmapFromDataArray2D(data, 0, FieldQuantity.Amplitude, false,
                colorTable: ColorLookUpTableForDataView2D.GetPredefinedCLUT(PredefinedColorLookupTableType.GrayScale));
            Assert.Equal(new Size(4, 2), gray.Size);
            Assert.Equal(0, gray.GetPixel(0, 0).R);
            Assert.Equal(255, gray.GetPixel(3, 1).R);
            Assert.InRange(gray.GetPixel(1, 0).R, 80, 90);

            var colours = new ComplexField(new Vector(2, 1), false);
            colours[0, 0] = 1;
            colours[1, 0] = 0;
            var blue = new ComplexField(new Vector(2, 1), false);
            blue[1, 0] = 1;
            // Pixel 0 has power only at 650 nm and pixel 1 only at 450 nm.
            var spectrum = new ChromaticFieldsSet(new DataArray2D(new ComplexFieldArray(colours, blue), null, new[] { "red", "blue" }, 1, 0,
                PhysicalProperty.Length, "x", 1, 0, PhysicalProperty.Length, "y"), new List<double> { 650e-9, 450e-9 }, ChromaticFieldsSetType.Electric);
            Bitmap perceived = VL_Files.CalculateBitmapFromChromaticFieldsSet2D(spectrum, 1, out bool noVisibleWavelength);
            Assert.False(noVisibleWavelength);
            Assert.True(perceived.GetPixel(0, 0).R > 200 && perceived.GetPixel(0, 0).B == 0);
            Assert.True(perceived.GetPixel(1, 0).B > 200 && perceived.GetPixel(1, 0).R == 0);

            string output = PropagationTests.CaptureConsole(() => VL_GUI.CreateAnimationFromDataArray(data, FieldQuantity.Amplitude));
            Assert.Contains("\"Animation created from Data Array\" (ImageDocument, 1 frame(s) of 4 x 2 pixels)", output);
        }

        // P5 ---------------------------------------------------------------------------------------------

        [Fact]
        public void P5_SavedDocumentsLoadAsTheSameFields()
        {
            var samples = new ComplexField(new Vector(3, 2), true);
            samples[2, 1] = new Complex(0.5, -1.5);
            var field = new ComplexAmplitude(samples, false) { Wavelength = 850e-9 };
            string fieldFile = Path.Combine(_folder, "field.ca");
            VL_Files.SaveDocument(field, fieldFile);
            ComplexAmplitude loaded = VL_Files.LoadField(fieldFile);
            Assert.Equal(field.SamplingPoints, loaded.SamplingPoints);
            Assert.Equal(new Complex(0.5, -1.5), loaded[2, 1]);
            Assert.Equal(850e-9, loaded.Wavelength);

            var set = new HarmonicFieldsSet(new[] { field, new ComplexAmplitude(samples, false) { Wavelength = 900e-9 } });
            string setFile = Path.Combine(_folder, "set.fs");
            VL_Files.SaveDocument(set, setFile);
            HarmonicFieldsSet loadedSet = VL_Files.LoadFieldsSet(setFile);
            Assert.Equal(2, loadedSet.Count);
            Assert.Equal(900e-9, loadedSet[1].Wavelength);
            Assert.Equal(new Complex(0.5, -1.5), loadedSet[1][2, 1]);
        }

        // P6 ---------------------------------------------------------------------------------------------

        [Fact]
        public void P6_ShownDocumentsEnterTheHistoryAndCanBeSelected()
        {
            var first = new ComplexAmplitude(new ComplexField(new Vector(2, 2)), false);
            var second = new ComplexAmplitude(new ComplexField(new Vector(4, 4)), false);
            var data = new DataArray1D(new double[] { 1, 2 }, PhysicalProperty.None, "d", 1, 0, PhysicalProperty.Length, "x", null, InterpolationMethod.Linear);
            string output = PropagationTests.CaptureConsole(() =>
            {
                // Showing a document adds it to the history. The data array is not a field, so
                // GetLastActiveField skips it.
                VL_GUI.ShowDocument(first, "First Field");
                VL_GUI.ShowDocument(data);
                VL_GUI.ShowDocument(second);
                VL_GUI.WriteToMessagesTab("message one");
                VL_GUI.WriteLineToMessagesTab("message two", true);
            });
            Assert.Contains("Document \"First Field\" (ComplexAmplitude, (2; 2) sampling points)", output);
            Assert.Contains("message one", output);
            Assert.Contains("message two", output);

            Assert.Same(second, VL_GUI.GetLastActiveField());
            Assert.Same(first, VL_GUI.GetLastActiveField(1));
            Assert.Same(data, VL_GUI.GetLastActiveDataArray1D());

            WhenDialogOpens<FormSelectDocument>(dialog =>
            {
                // Index 1 is the field that was shown first. This matches the history order, where
                // index 0 is the last active field.
                dialog.ListDocuments.SelectedIndex = 1;
                dialog.AcceptButton.PerformClick();
            });
            Assert.Same(first, VL_GUI.SelectOpenField("Pick a field"));
            WhenDialogOpens<FormSelectDocument>(dialog => dialog.CancelButton.PerformClick());
            Assert.Null(VL_GUI.SelectOpenField());
        }

        [Fact]
        public void P6_InputDialogsReturnTheCheckedValue()
        {
            string rejected = null;
            // "12" lies outside 0..10. The dialog stays open, so its error message is read before
            // the second attempt.
            WhenDialogOpens<FormInputVariable>(dialog =>
            {
                dialog.TextBoxValue.Text = "12";
                dialog.ButtonOK.PerformClick();
                rejected = dialog.ErrorMessage;
                dialog.TextBoxValue.Text = "2.5";
                dialog.ButtonOK.PerformClick();
            });
            Assert.Equal(2.5, VL_GUI.AskForDouble(1, "Distance", "d", 0, 10));
            Assert.Equal("The value must lie between 0 and 10.", rejected);

            WhenDialogOpens<FormInputVariable>(dialog =>
            {
                dialog.TextBoxValue.Text = "1.5";
                dialog.ButtonOK.PerformClick();
                rejected = dialog.ErrorMessage;
                dialog.TextBoxValue.Text = "-7";
                dialog.ButtonOK.PerformClick();
            });
            // The dialog opens showing the default 3.
            Assert.Equal(-7, VL_GUI.AskForInteger(3));
            Assert.Equal("Please enter an integer.", rejected);

            WhenDialogOpens<FormInputVariable>(dialog =>
            {
                Assert.Equal("3", dialog.TextBoxValue.Text);
                dialog.ButtonCancel.PerformClick();
            });
            // Cancel returns int.MinValue, not a number the user entered.
            Assert.Equal(int.MinValue, VL_GUI.AskForInteger(3));

            WhenDialogOpens<FormInputComplex>(dialog =>
            {
                dialog.TextBoxReal.Text = "1.5";
                dialog.TextBoxImaginary.Text = "-2";
                dialog.ButtonOK.PerformClick();
            });
            Assert.Equal(new Complex(1.5, -2), VL_GUI.AskForComplex());
        }

        /// <summary>
        /// Records the apartment state of the thread that actually runs the dialog.
        /// </summary>
        class ProbeDialog : CommonDialog
        {
            public ApartmentState Apartment;
            public override void Reset() { }
            protected override bool RunDialog(IntPtr hwndOwner) { Apartment = Thread.CurrentThread.GetApartmentState(); return true; }
        }

        [Fact]
        public void P6_StandardDialogRunsOnAnStaThread()
        {
            var probe = new ProbeDialog();
            // Whatever apartment the test thread uses, the dialog must run on an STA thread. It
            // returns OK because RunDialog returns true.
            Assert.Equal(DialogResult.OK, VL_GUI.ShowWindowsStandardDialog(probe));
            Assert.Equal(ApartmentState.STA, probe.Apartment);
        }

        // P7 ---------------------------------------------------------------------------------------------

        [Fact]
        public void P7_DistancesIntersectionAndComplexTrig()
        {
            Assert.Equal(5.0, VL_Math.PointToPointDistance(new Vector3D(1, 1, 1), new Vector3D(4, 5, 1)), 12);
            // The plane lies at z = 2. Its normal (0, 0, 3) is not of unit length, and the
            // distance |0.5 - 2| = 1.5 shows that the normal is scaled before use.
            var plane = new OrientedPlane(new Position(new Vector3D(0, 0, 2)), new Vector3D(0, 0, 3));
            Assert.Equal(1.5, VL_Math.PointToPlaneDistance(new Vector3D(7, -3, 0.5), plane), 12);
            var line = new PositionedLine(new Position(new Vector3D(0, 0, 0)), new Vector3D(1, 1, 0));
            // Projecting (2, 0, 0) onto the direction (1, 1, 0) gives (1, 1, 0), which is √2 away.
            Assert.Equal(Math.Sqrt(2), VL_Math.PointToLineDistance(new Vector3D(2, 0, 0), line, out Position nearest), 12);
            Assert.Equal(new Vector3D(1, 1, 0), nearest.Coordinates);

            // From (1, 0, 0) along (0, 1, 1), the line reaches z = 2 at t = 2, which gives (1, 2,
            // 2).
            var ray = new PositionedLine(new Position(new Vector3D(1, 0, 0)), new Vector3D(0, 1, 1));
            Position hit = VL_Math.IntersectionLineAndPlane(ray, plane, out PositionRelationOfGeometricalObjects relation);
            Assert.Equal(PositionRelationOfGeometricalObjects.Intersecting, relation);
            Assert.Equal(new Vector3D(1, 2, 2), hit.Coordinates);
            // The direction (1, 0, 0) is perpendicular to the normal, so the line never meets the
            // plane.
            VL_Math.IntersectionLineAndPlane(new PositionedLine(new Position(new Vector3D(0, 0, 0)), new Vector3D(1, 0, 0)), plane, out relation);
            Assert.Equal(PositionRelationOfGeometricalObjects.Parallel, relation);

            // acos(2) = ±i·ln(2 + √3). The sign depends on the branch, hence the Abs.
            Complex acos = new Complex(2, 0).Acos();
            Assert.Equal(0.0, acos.Re, 12);
            Assert.Equal(Math.Log(2 + Math.Sqrt(3)), Math.Abs(acos.Im), 12);
            Assert.Equal(Math.PI / 6, new Complex(0.5, 0).Asin().Re, 12);
        }
    }
}
