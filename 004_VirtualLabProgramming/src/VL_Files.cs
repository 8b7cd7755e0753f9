using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using VirtualLabAPI.Core.BasicFunctions;
using Vector = VirtualLabAPI.Core.Numerics.Vector;
using Complex = VirtualLabAPI.Core.Numerics.Complex;
using DataArray1D = VirtualLabAPI.Core.Numerics.DataArray1D;
using DataArray2D = VirtualLabAPI.Core.Numerics.DataArray2D;
using DataArrayGridLess = VirtualLabAPI.Core.Numerics.DataArrayGridLess;
using Globals = VirtualLabAPI.Core.Common.Globals;

namespace VirtualLab.Programming
{
    /// <summary>
    /// Static helpers that wrap VirtualLab import, export and visualization calls; import methods
    /// log errors through Globals.DataDisplay and return null on failure instead of throwing,
    /// except for ReadLine and unmatched import cases.
    /// </summary>
    public static class VL_Files
    {
        /// <summary>
        /// Writes a message to a log file.
        /// </summary>
        /// <param name="fileName">The name of the log file.</param>
        /// <param name="message">The message to be written.</param>
        public static void WriteToLogFile(string fileName, string message)
        {
            // FileMode.Append creates the file if it is missing and positions at its end, so
            // existing log content is kept; the file is opened and closed on every call, so no
            // handle stays open between messages.
            using (FileStream stream = new FileStream(fileName, FileMode.Append, FileAccess.Write))
            {
                // Disposing the writer flushes the message before the stream closes; without the
                // inner using the text could stay buffered and never reach the file.
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    // Write the message to the log file
                    writer.Write(message);
                }
            }
        }

        /// <summary>
        /// Writes a message to a log file and adds a line break at the end.
        /// </summary>
        /// <param name="fileName">The name of the log file.</param>
        /// <param name="message">The message to be written.</param>
        public static void WriteLineToLogFile(string fileName, string message)
        {
            // Same append-and-close pattern as WriteToLogFile; each call reopens the file, so many
            // calls in a loop pay the open cost each time.
            using (FileStream stream = new FileStream(fileName, FileMode.Append, FileAccess.Write))
            {
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    // Write the message to the log file and add a line break
                    writer.WriteLine(message);
                }
            }
        }

        /// <summary>
        /// Reads a line from a file at a specified line number.
        /// </summary>
        /// <param name="fileName">The full name of the file.</param>
        /// <param name="lineNumber">The line number (counting starts at 1).</param>
        /// <returns>The content of the line.</returns>
        /// <exception cref="ArgumentException">Line number is lower than one or greater than number of lines.</exception>
        public static string ReadLine(string fileName, int lineNumber)
        {
            // Only the lower bound is checked here; a line number beyond the end of the file makes
            // ElementAt throw ArgumentOutOfRangeException rather than the ArgumentException
            // documented above.
            if (lineNumber < 1)
            {
                throw new ArgumentException("Line number must be between 1 and the number of lines in the file.");
            }
            // ReadLines enumerates lazily, so only the lines up to the requested one are read;
            // line 3 maps to index 2.
            return File.ReadLines(fileName).ElementAt(lineNumber - 1);
        }

        /// <summary>
        /// Determines the number of lines of the specified file.
        /// </summary>
        /// <param name="fileName">The full name of the file.</param>
        /// <returns>Number of lines.</returns>
        public static int NumberOfLines(string fileName)
        {
            // Streams through the whole file once without holding it in memory; an empty file
            // yields 0.
            return File.ReadLines(fileName).Count();
        }

        #region Import
        /// <summary>
        /// Read numerical data from a text file and interprets it as a complex field on a grid, ColumnSeparator="" leads to automatically separated(delimiters: space,tab,;)
        /// </summary>
        /// <param name="firstRow">-1 assumes that import should start at first row of file</param>
        /// <param name="lastRow">-1 assumes that import should stop at last row of file</param>
        /// <param name="possibleCombinations">
        /// Item1: Data are 2D (else 1D or Gridless)
        /// Item2: Data are gridded (else gridless)
        /// Item3: Coordinates for gridded data are coded in data (else equidistant)
        /// Item4: Data are arranged in columns (else in rows) - only for 1D or gridless data
        /// Item5: Number of data subsets
        /// </param>
        public static VirtualLabAPI.Core.Numerics.ComplexField ImportTextFileIntoComplexField(string fileName, bool expectComplexValues, int firstRow, int lastRow, int numberOfCharactersToSkip, string commentIndicator, string columnSeparator, string decimalSeparator, string groupSeparator,
            out List<(bool, bool?, bool?, bool?, int)> possibleCombinations)
        {
            (int, int)? rowsToImport;
            // A bound of -1 stands for the file's first or last row; given bounds must be ordered
            // to restrict the rows, so firstRow = 2, lastRow = 1 or both at -1 imports every row.
            // The non-short-circuit operators evaluate both sides, which has no side effect here.
            if ((firstRow >= 0 | lastRow >= 0) & (lastRow >= firstRow | lastRow == -1))
            {
                rowsToImport = (Math.Max(firstRow, 0), lastRow == -1 ? int.MaxValue : lastRow);
            }
            else
            {
                rowsToImport = null;
            }
            (double[,] DataPart1, double[,] DataPart2)? evaluatedData;
            // Only the first character of columnSeparator is passed; an empty string passes '\0',
            // which the import takes as automatic separation, as the summary describes.
            try
            {
                evaluatedData = VirtualLabAPI.Core.ExportImport.ASCIIImport.ReadDataStructure(
                    fileName, expectComplexValues, rowsToImport, numberOfCharactersToSkip, commentIndicator, columnSeparator.FirstOrDefault(), decimalSeparator, groupSeparator,
                    null, null, out _, out _, out possibleCombinations, out _, out _);
            }
            catch(Exception ex)
            {
                evaluatedData = null;
                // possibleCombinations is an out parameter, so it must be assigned on the failure
                // path too; callers get an empty list rather than null.
                possibleCombinations = new();
                Globals.DataDisplay.LogError("An error occurred: " + (ex?.ToString() ?? ""));
            }
            if (evaluatedData != null)
            {
                double[,] dataPart1 = evaluatedData.Value.DataPart1;
                double[,] dataPart2 = evaluatedData.Value.DataPart2;
                // Dimension 0 of the parsed table becomes the field's X size and dimension 1 its Y
                // size; a 3-by-5 table gives a field vector (3, 5).
                int numXEntry = dataPart1.GetLength(0);
                int numYEntry = dataPart1.GetLength(1);
                VirtualLabAPI.Core.Numerics.ComplexField new_complexfield = new VirtualLabAPI.Core.Numerics.ComplexField(new VirtualLabAPI.Core.Numerics.Vector(numXEntry, numYEntry), expectComplexValues);
                for (int iCol = 0; iCol < numYEntry; iCol++)
                {
                    for (int iRow = 0; iRow < numXEntry; iRow++)
                    {
                        // dataPart2 is read only when complex values are expected; for real data
                        // it is not touched, so it may be absent.
                        if (expectComplexValues)
                        {
                            new_complexfield[iRow, iCol] = new VirtualLabAPI.Core.Numerics.Complex(dataPart1[iRow, iCol], dataPart2[iRow, iCol]);
                        }
                        else
                        {
                            new_complexfield[iRow, iCol] = dataPart1[iRow, iCol];
                        }
                    }
                }
                return new_complexfield;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Import an .ASCII file containing a monochromatic field.
        /// ColumnSeparator="" leads to automatically separated(delimiters: space,tab,;)
        /// </summary>
        /// <remarks>
        /// Possible combinations are numbered:
        /// Item1: Data are 2D (else 1D or Gridless)
        /// Item2: Data are gridded (else gridless)
        /// Item3: Coordinates for gridded data are either equidistant (1D data, Gridless) or coded in data (2D data)
        /// Item4: Data are arranged in columns (else in rows) - only for 1D or gridless data
        /// Item5: Number of data subsets
        /// </remarks>
        public static VirtualLabAPI.Core.FieldRepresentations.ComplexAmplitude ImportTextFileIntoHarmonicField(string fileName, double wavelength, bool expectComplexValues = false,
            string commentIndicator = "#", string columnSeparator = " ", string decimalSeparator = ".", string groupSeparator = "",
            int firstRow = -1, int lastRow = -1, int numberOfCharactersToSkip = 0)
        {
            var newField = ImportTextFileIntoComplexField(fileName, expectComplexValues, firstRow, lastRow, numberOfCharactersToSkip,
            commentIndicator, columnSeparator, decimalSeparator, groupSeparator, out _);
            if (newField == null)
            {
                return null;
            }
            else
            {
                // The wavelength is set after wrapping, so the field carries the caller's value
                // and not any default of the constructor.
                return new VirtualLabAPI.Core.FieldRepresentations.ComplexAmplitude(newField, false)
                {
                    Wavelength = wavelength
                };
            }
        }

        /// <summary>
        /// Import an .ASCII file containing any data set.
        /// ColumnSeparator="" leads to automatically separated (delimiters: space,tab,;).
        /// </summary>
        /// <param name="firstRow">-1 Assumes that import should start at first row of file.</param>
        /// <param name="lastRow">-1 assumes that import should stop at last row of file.</param>
        /// <param name="prefer2Dover1D">Determines whether 2D grid data are imported if data are both 1D/2D.</param>
        /// <param name="preferGriddedOverGridless">Determines whether gridded data are imported if data are both gridded/gridless.</param>
        /// <param name="expect1DOrGridlessDataInColumns">Determines whether preferredly imported 1D/gridless data are arranged in columns. </param>
        public static VirtualLabAPI.Core.Numerics.DataArrayBase ImportTextFileIntoDataArray(string fileName, bool expectComplexValues = false, bool coordinatesAreCodedInData = false, double samplingDistanceX = 1, double samplingDistanceY = 1,
            string commentIndicator = "#", string columnSeparator = " ", string decimalSeparator = ".", string groupSeparator = "",
            int firstRow = -1, int lastRow = -1, int numberOfCharactersToSkip = 0,
            bool prefer2Dover1D = true, bool preferGriddedOverGridless = true, bool expect1DOrGridlessDataInColumns = true,
            bool decreasingXCoordinates = false, bool decreasingYCoordinates = false,
            VirtualLabAPI.Core.Numerics.PhysicalMeaningType typeOfDA = VirtualLabAPI.Core.Numerics.PhysicalMeaningType.Undefined)
        {
            (int, int)? rowsToImport;
            // Same row-range rule as in ImportTextFileIntoComplexField: -1 for the first or last
            // row, given bounds ordered, otherwise all rows.
            if ((firstRow >= 0 | lastRow >= 0) & (lastRow >= firstRow | lastRow == -1))
            {
                rowsToImport = (Math.Max(firstRow, 0), lastRow == -1 ? int.MaxValue : lastRow);
            }
            else
            {
                rowsToImport = null;
            }
            (double[,] DataPart1, double[,] DataPart2)? evaluatedData;
            List<(bool, bool?, bool?, bool?, int)> possibleCombinations;
            try
            {
                evaluatedData = VirtualLabAPI.Core.ExportImport.ASCIIImport.ReadDataStructure(
                    fileName, expectComplexValues, rowsToImport, numberOfCharactersToSkip, commentIndicator, columnSeparator.FirstOrDefault(), decimalSeparator, groupSeparator,
                    null, null, out _, out _, out possibleCombinations, out _, out _);
            }
            catch(Exception ex)
            {
                // Unlike ImportTextFileIntoComplexField, a read failure here returns immediately,
                // so possibleCombinations is never read unassigned.
                Globals.DataDisplay.LogError("An error occurred: " + (ex?.ToString() ?? ""));
                return null;
            }
            if (evaluatedData != null)
            {
                // An empty list means the parser found no interpretation that fits; the branches
                // below all depend on at least one combination.
                if (possibleCombinations.Count < 1)
                {
                    Globals.DataDisplay.LogError("An error occurred: Data could not be read or interpreted.");
                    return null;
                }

                VirtualLabAPI.Core.Numerics.DataArrayBase da = null;

                double[,] dataPart1 = evaluatedData.Value.DataPart1;
                double[,] dataPart2 = evaluatedData.Value.DataPart2;
                int numXEntry = dataPart1.GetLength(0);
                int numYEntry = dataPart1.GetLength(1);
                // True when the data could be 2D but 2D is not preferred; it selects the 1D branch.
                // With prefer2Dover1D = true the 1D branch is never taken.
                bool importAs1D = possibleCombinations.Exists(i => i.Item1) & !prefer2Dover1D;
                // True selects the gridless branch below: data that could be gridded are imported
                // gridless only when gridded is not preferred.
                bool importAsGridless = possibleCombinations.Exists(i => i.Item2 is not null && i.Item2.Value) & !preferGriddedOverGridless;
                // Coded coordinates are used only if the caller asks for them and at least one
                // combination reports Item3 as false.
                bool usePreferredCodedCoordinates = possibleCombinations.Exists(i => (i.Item3 is not null && !i.Item3.Value)) & coordinatesAreCodedInData;
                // Row arrangement is used only when the caller does not expect columns and some
                // combination reports Item4 as false.
                bool importInRows = possibleCombinations.Exists(i => (i.Item4 is not null && !i.Item4.Value)) & !expect1DOrGridlessDataInColumns;

                if (importAs1D)
                {
                    // create 1Ds:
                    int numXEntryTemp;
                    int numSubsets;
                    // Copies the parsed table into complex values first, so the reordering steps
                    // below work on one array type for both real and complex input.
                    Complex[,] complexMatrixData = new Complex[numXEntry, numYEntry];

                    // Import
                    if (expectComplexValues)
                    {
                        for (int iCol = 0; iCol < numYEntry; iCol++)
                        {
                            for (int iRow = 0; iRow < numXEntry; iRow++)
                            {
                                complexMatrixData[iRow, iCol] = new VirtualLabAPI.Core.Numerics.Complex(dataPart1[iRow, iCol], dataPart2[iRow, iCol]);
                            }
                        }
                    }
                    else
                    {
                        for (int iCol = 0; iCol < numYEntry; iCol++)
                        {
                            for (int iRow = 0; iRow < numXEntry; iRow++)
                            {
                                complexMatrixData[iRow, iCol] = dataPart1[iRow, iCol];
                            }
                        }
                    }

                    // Double if interpolation is possible (for equidistant data)
                    double x2Double = double.PositiveInfinity;
                    // These stay infinite and NaN in the branches that do not need them; x2Double
                    // is only passed on when coordinates are coded in data, commonXStart only when
                    // they are not.
                    double commonXStart = double.NaN;
                    if (!usePreferredCodedCoordinates)
                    {
                        if (!importInRows)
                        {
                            numXEntryTemp = numXEntry;
                            numSubsets = numYEntry;
                        }
                        else
                        {
                            numXEntryTemp = numYEntry;
                            numSubsets = numXEntry;
                        }

                        // Centers the equidistant axis on zero; 5 subsets with distance 2 give a
                        // start of -0.5 * 4 * 2 = -4, so samples lie at -4, -2, 0, 2, 4.
                        commonXStart = -0.5 * (numSubsets - 1) * samplingDistanceX;

                    }
                    else
                    {
                        // Switch X for easier implementation
                        if (!importInRows)
                        {
                            // Switch Y-entry (=row) to get increasing order in X
                            numXEntryTemp = numXEntry - 1;
                            numSubsets = numYEntry;
                            // Compares the first two coordinate entries; if they decrease, the
                            // block is mirrored so coordinates increase. Needs at least two
                            // entries along that axis.
                            if (dataPart1[0, 1] < dataPart1[0, 0])
                            {
                                if (expectComplexValues)
                                {
                                    for (int iRow = 0; iRow < numSubsets; iRow++)
                                    {
                                        for (int iCol = 0; iCol < numXEntryTemp + 1; iCol++)
                                        {
                                            complexMatrixData[iCol, numSubsets - 1 - iRow] = new VirtualLabAPI.Core.Numerics.Complex(dataPart1[iCol, iRow], dataPart2[iCol, iRow]);
                                        }
                                    }
                                }
                                else
                                {
                                    for (int iRow = 0; iRow < numSubsets; iRow++)
                                    {
                                        for (int iCol = 0; iCol < numXEntryTemp + 1; iCol++)
                                        {
                                            complexMatrixData[iCol, numSubsets - 1 - iRow] = dataPart1[iCol, iRow];
                                        }
                                    }
                                }
                            }
                            // Extrapolates one coordinate step past the last sample, used as the
                            // end for the non-equidistant interpolation: coordinates 1, 2, 4 give
                            // 2*4 - 2 = 6. Needs at least two subsets.
                            x2Double = 2 * complexMatrixData[0, numSubsets - 1].Re - complexMatrixData[0, numSubsets - 2].Re;
                        }
                        else
                        {
                            // Switch Y-entry (=column) to get increasing order in X
                            numXEntryTemp = numYEntry - 1;
                            numSubsets = numXEntry;
                            // Column-arranged counterpart of the check above: compares the first
                            // two entries down the first column.
                            if (dataPart1[1, 0] < dataPart1[0, 0])
                            {
                                if (expectComplexValues)
                                {
                                    for (int iCol = 0; iCol < numSubsets; iCol++)
                                    {
                                        for (int iRow = 0; iRow < numXEntryTemp + 1; iRow++)
                                        {
                                            complexMatrixData[numSubsets - 1 - iCol, iRow] = new VirtualLabAPI.Core.Numerics.Complex(dataPart1[iCol, iRow], dataPart2[iCol, iRow]);
                                        }
                                    }
                                }
                                else
                                {
                                    for (int iCol = 0; iCol < numSubsets; iCol++)
                                    {
                                        for (int iRow = 0; iRow < numXEntryTemp + 1; iRow++)
                                        {
                                            complexMatrixData[numSubsets - 1 - iCol, iRow] = dataPart1[iCol, iRow];
                                        }
                                    }
                                }
                            }
                            // Same one-step extrapolation as above, taken along the other array
                            // dimension.
                            x2Double = 2 * complexMatrixData[numSubsets - 1, 0].Re - complexMatrixData[numSubsets - 2, 0].Re;
                        }
                    }

                    // Get quantities
                    VirtualLabAPI.Core.Numerics.MeasuredQuantity[] varQuants = new VirtualLabAPI.Core.Numerics.MeasuredQuantity[numXEntryTemp];
                    // One quantity and label per data subset; entries are numbered from 1, so the
                    // first reads "Data Set #1".
                    string[] descDynVarArray = new string[numXEntryTemp];
                    for (int iX = 0; iX < numXEntryTemp; iX++)
                    {
                        varQuants[iX] = new VirtualLabAPI.Core.Numerics.MeasuredQuantity(VirtualLabAPI.Core.Numerics.PhysicalProperty.Undefined);
                        descDynVarArray[iX] = "Data Set #" + (iX + 1).ToString();
                    }

                    // Prepare 1D arrays
                    (double, double, VirtualLabAPI.Core.Numerics.InterpolationMethod)? equidistantInterpolationInfo_X = usePreferredCodedCoordinates ? null :
                        (samplingDistanceX, commonXStart, VirtualLabAPI.Core.Numerics.InterpolationMethod.CubicSpline);
                    // Only applies to equidistant data; with coded coordinates the order was
                    // already made increasing from the coordinate values themselves.
                    if (!usePreferredCodedCoordinates & decreasingXCoordinates)
                    {
                        // Switch columns to get increasing order in X
                        VirtualLabAPI.Core.Numerics.Complex[,] complexMatrixDataNew = new VirtualLabAPI.Core.Numerics.Complex[numXEntry, numYEntry];
                        if (!importInRows)
                        {
                            for (int iL = 0; iL < numYEntry; iL++)
                            {
                                for (int iR = 0; iR < numXEntry; iR++)
                                {
                                    complexMatrixDataNew[iR, iL] = complexMatrixData[iR, numYEntry - 1 - iL];
                                }
                            }
                        }
                        else
                        {
                            for (int iL = 0; iL < numXEntry; iL++)
                            {
                                for (int iR = 0; iR < numYEntry; iR++)
                                {
                                    complexMatrixDataNew[iL, iR] = complexMatrixData[numXEntry - 1 - iL, iR];
                                }
                            }
                        }
                        complexMatrixData = complexMatrixDataNew;
                    }
                    // For coded coordinates no equidistant info is passed and the extrapolated end
                    // coordinate is used instead; values outside the data are extrapolated as the
                    // constant 0.
                    da = VirtualLabAPI.Core.Numerics.DataArray1D.CreateDataArray1D_fromComplexArray(
                        complexMatrixData, !expectComplexValues, !importInRows, varQuants, descDynVarArray, new VirtualLabAPI.Core.Numerics.MeasuredQuantity(VirtualLabAPI.Core.Numerics.PhysicalProperty.Undefined), "X",
                        new VirtualLabAPI.Core.Numerics.ExtrapolationInfo(VirtualLabAPI.Core.Numerics.ExtrapolationType.ConstantValue, 0.0), ref equidistantInterpolationInfo_X,
                        usePreferredCodedCoordinates ? (x2Double, VirtualLabAPI.Core.Numerics.InterpolationMethodForNonequidistantData.QuadraticPolynomial) : null);
                }
                else if (!importAs1D & !importAsGridless)
                {
                    // Holds the sample counts per axis; the coded-coordinate reordering below
                    // indexes with it.
                    Vector nEquidistant = new Vector(numXEntry, numYEntry);
                    double xDouble = double.PositiveInfinity;
                    double yDouble = double.PositiveInfinity;

                    Complex[,] complexMatrixData = new Complex[numXEntry, numYEntry];

                    // Import
                    if (expectComplexValues)
                    {
                        for (int iCol = 0; iCol < numYEntry; iCol++)
                        {
                            for (int iRow = 0; iRow < numXEntry; iRow++)
                            {
                                complexMatrixData[iRow, iCol] = new VirtualLabAPI.Core.Numerics.Complex(dataPart1[iRow, iCol], dataPart2[iRow, iCol]);
                            }
                        }
                    }
                    else
                    {
                        for (int iCol = 0; iCol < numYEntry; iCol++)
                        {
                            for (int iRow = 0; iRow < numXEntry; iRow++)
                            {
                                complexMatrixData[iRow, iCol] = dataPart1[iRow, iCol];
                            }
                        }
                    }

                    // Switch X and Y for easier implementation
                    if (usePreferredCodedCoordinates)
                    {
                        // Switch X-columns to get increasing order
                        if (dataPart1[2, 0] < dataPart1[1, 0])
                        {
                            Complex[,] complexMatrixTemp = new Complex[numXEntry, numYEntry];
                            // Copy first column unaltered
                            for (int iRow = 0; iRow < nEquidistant.Y; iRow++)
                            {
                                complexMatrixTemp[0, iRow] = complexMatrixData[0, iRow];
                            }
                            for (int iCol = 1; iCol < nEquidistant.X; iCol++)
                            {
                                for (int iRow = 0; iRow < nEquidistant.Y; iRow++)
                                {
                                    complexMatrixTemp[(nEquidistant.X - iCol), iRow] = complexMatrixData[iCol, iRow];
                                }
                            }
                            // Replaces the working array with a copy of the reordered one, so the
                            // Y check below reads the X-sorted data.
                            complexMatrixData = (Complex[,])complexMatrixTemp.CloneArrayOfStructs();
                        }
                        // Switch Y-columns to get increasing order
                        if (dataPart1[0, 2] < dataPart1[0, 1])
                        {
                            Complex[,] complexMatrixTemp = new Complex[numXEntry, numYEntry];
                            // Copy first row unaltered
                            for (int iCol = 0; iCol < nEquidistant.X; iCol++)
                            {
                                complexMatrixTemp[iCol, 0] = complexMatrixData[iCol, 0];
                            }
                            for (int iRow = 1; iRow < nEquidistant.Y; iRow++)
                            {
                                for (int iCol = 0; iCol < nEquidistant.X; iCol++)
                                {
                                    complexMatrixTemp[iCol, (nEquidistant.Y - iRow)] = complexMatrixData[iCol, iRow];
                                }
                            }
                            complexMatrixData = (Complex[,])complexMatrixTemp.CloneArrayOfStructs();
                        }
                        // One-step extrapolated ends of the X and Y coordinate rows, taken after
                        // both reorderings: X coordinates 0, 1, 3 give 2*3 - 1 = 5.
                        xDouble = 2 * complexMatrixData[(nEquidistant.X - 1), 0].Re - complexMatrixData[(nEquidistant.X - 2), 0].Re;
                        yDouble = 2 * complexMatrixData[0, (nEquidistant.Y - 1)].Re - complexMatrixData[0, (nEquidistant.Y - 2)].Re;
                    }
                    else
                    {
                        // Switch Y
                        if (!decreasingXCoordinates & decreasingYCoordinates)
                        {
                            Complex[,] complexMatrixDataNew = new Complex[numXEntry, numYEntry];
                            for (int iL = 0; iL < numYEntry; iL++)
                            {
                                for (int iR = 0; iR < numXEntry; iR++)
                                {
                                    complexMatrixDataNew[iR, iL] = complexMatrixData[iR, numYEntry - 1 - iL];
                                }
                            }
                            complexMatrixData = complexMatrixDataNew;
                        }
                        else if (decreasingXCoordinates & !decreasingYCoordinates)
                        {
                            Complex[,] complexMatrixDataNew = new Complex[numXEntry, numYEntry];
                            for (int iL = 0; iL < numXEntry; iL++)
                            {
                                for (int iR = 0; iR < numYEntry; iR++)
                                {
                                    complexMatrixDataNew[iL, iR] = complexMatrixData[numXEntry - 1 - iL, iR];
                                }
                            }
                            complexMatrixData = complexMatrixDataNew;
                        }
                        else if (decreasingXCoordinates & decreasingYCoordinates)
                        {
                            Complex[,] complexMatrixDataNew = new Complex[numXEntry, numYEntry];
                            for (int iL = 0; iL < numXEntry; iL++)
                            {
                                for (int iR = 0; iR < numYEntry; iR++)
                                {
                                    complexMatrixDataNew[iL, iR] = complexMatrixData[numXEntry - 1 - iL, numYEntry - 1 - iR];
                                }
                            }
                            complexMatrixData = complexMatrixDataNew;
                        }
                    }

                    // Prepare 2D arrays
                    VirtualLabAPI.Core.Numerics.MeasuredQuantity varQuant = new VirtualLabAPI.Core.Numerics.MeasuredQuantity(VirtualLabAPI.Core.Numerics.PhysicalProperty.Undefined);
                    string descDynVar = "Data";

                    (double, double, VirtualLabAPI.Core.Numerics.InterpolationMethod, double, double, VirtualLabAPI.Core.Numerics.InterpolationMethod)? equidistantInterpolationInfo_XY = usePreferredCodedCoordinates ? null :
                                                        (samplingDistanceX, -0.5 * (nEquidistant.X - 1) * samplingDistanceX, VirtualLabAPI.Core.Numerics.InterpolationMethod.CubicSpline,
                                                        samplingDistanceY, -0.5 * (nEquidistant.Y - 1) * samplingDistanceY, VirtualLabAPI.Core.Numerics.InterpolationMethod.CubicSpline);

                    da = DataArray2D.CreateDataArray2D_fromComplexArray(
                        complexMatrixData, !expectComplexValues, varQuant, descDynVar,
                        new VirtualLabAPI.Core.Numerics.MeasuredQuantity(VirtualLabAPI.Core.Numerics.PhysicalProperty.Undefined), "X",
                        new VirtualLabAPI.Core.Numerics.MeasuredQuantity(VirtualLabAPI.Core.Numerics.PhysicalProperty.Undefined), "Y", new VirtualLabAPI.Core.Numerics.ExtrapolationInfo(VirtualLabAPI.Core.Numerics.ExtrapolationType.ConstantValue, 0.0),
                        ref equidistantInterpolationInfo_XY, usePreferredCodedCoordinates ? (xDouble, VirtualLabAPI.Core.Numerics.InterpolationMethodForNonequidistantData.QuadraticPolynomial, yDouble, VirtualLabAPI.Core.Numerics.InterpolationMethodForNonequidistantData.QuadraticPolynomial) : null);
                }
                else if (!importAs1D & importAsGridless)
                {
                    // create gridless 2D:

                    int numDimData;

                    // Does not need switching as there are no coordinates to correctly assign (they are substituted by indizes)

                    if (!importInRows)
                    {
                        // Two entries per line are subtracted, taken as the two coordinates of
                        // each gridless point; the rest are data subsets, so 5 rows give 3
                        // subsets.
                        numDimData = numXEntry - 2;
                    }
                    else
                    {
                        numDimData = numYEntry - 2;
                    }

                    Complex[,] complexMatrixData = new Complex[numXEntry, numYEntry];

                    // Import
                    if (expectComplexValues)
                    {
                        for (int iCol = 0; iCol < numYEntry; iCol++)
                        {
                            for (int iRow = 0; iRow < numXEntry; iRow++)
                            {
                                complexMatrixData[iRow, iCol] = new VirtualLabAPI.Core.Numerics.Complex(dataPart1[iRow, iCol], dataPart2[iRow, iCol]);
                            }
                        }
                    }
                    else
                    {
                        for (int iCol = 0; iCol < numYEntry; iCol++)
                        {
                            for (int iRow = 0; iRow < numXEntry; iRow++)
                            {
                                complexMatrixData[iRow, iCol] = dataPart1[iRow, iCol];
                            }
                        }
                    }

                    // Get quantities
                    VirtualLabAPI.Core.Numerics.MeasuredQuantity[] varQuants = new VirtualLabAPI.Core.Numerics.MeasuredQuantity[numDimData];
                    string[] descDynVarArray = new string[numDimData];
                    for (int iX = 0; iX < numDimData; iX++)
                    {
                        varQuants[iX] = new VirtualLabAPI.Core.Numerics.MeasuredQuantity(VirtualLabAPI.Core.Numerics.PhysicalProperty.Undefined);
                        descDynVarArray[iX] = "Data Set #" + (iX + 1).ToString();
                    }

                    // Prepare gridless 2D arrays
                    da = DataArrayGridLess.CreateDataArrayGridless2D_fromComplexArray(
                        complexMatrixData, !expectComplexValues, !importInRows,
                        varQuants, descDynVarArray, new VirtualLabAPI.Core.Numerics.MeasuredQuantity(VirtualLabAPI.Core.Numerics.PhysicalProperty.Undefined), "X",
                        new VirtualLabAPI.Core.Numerics.MeasuredQuantity(VirtualLabAPI.Core.Numerics.PhysicalProperty.Undefined), "Y");
                }
                else
                {
                    // Reached only if none of the branch conditions hold; the three conditions
                    // cover all combinations of the two flags, so this guards future edits.
                    throw new Exception("Case not found.");
                }

                // add common properties:
                da.PhysicalMeaning = new VirtualLabAPI.Core.Numerics.PhysicalMeaning(typeOfDA);
                return da;
            }
            else
            {
                Globals.DataDisplay.LogError("An error occurred: Data could not be read or interpreted.");
                return null;
            }
        }

        /// <summary>
        /// Import an .ASCII file containing a chromatic 2D field.
        /// </summary>
        /// <remarks>
        /// Possible combinations are numbered:
        /// Item1: Data are 2D (else 1D or Gridless)
        /// Item2: Data are gridded (else gridless)
        /// Item3: Coordinates for gridded data are either equidistant (1D data, Gridless) or coded in data (2D data)
        /// Item4: Data are arranged in columns (else in rows) - only for 1D or gridless data
        /// Item5: Number of data subsets
        /// </remarks>
        /// <param name="firstRow">-1 assumes that import should start at first row of file.</param>
        /// <param name="lastRow">-1 assumes that import should stop at last row of file.</param>
        public static VirtualLabAPI.Core.FieldRepresentations.ChromaticFieldsSet ImportTextFileIntoChromaticFieldsSet(string fileName, double wavelength,
            VirtualLabAPI.Core.FieldRepresentations.ChromaticFieldsSetType type = VirtualLabAPI.Core.FieldRepresentations.ChromaticFieldsSetType.Electric,
            double samplingDistanceX = 1, double samplingDistanceY = 1,
            string commentIndicator = "#", string columnSeparator = " ", string decimalSeparator = ".", string groupSeparator = "",
            int firstRow = -1, int lastRow = -1, int numberOfCharactersToSkip = 0,
            bool decreasingXCoordinates = false, bool decreasingYCoordinates = false)
        {
            // Requests real, equidistant, 2D gridded data; any other result is rejected below
            // rather than converted.
            VirtualLabAPI.Core.Numerics.DataArrayBase dataArray = ImportTextFileIntoDataArray(fileName, false, false, samplingDistanceX, samplingDistanceY,
                            commentIndicator, columnSeparator, decimalSeparator, groupSeparator,
                            firstRow, lastRow, numberOfCharactersToSkip,
                            true, true, true, decreasingXCoordinates, decreasingYCoordinates);
            if (dataArray != null)
            {
                if (dataArray is VirtualLabAPI.Core.Numerics.DataArray2D dataArray2D)
                {
                    // Switches both axes to Fourier interpolation after import, replacing the
                    // cubic spline set during import.
                    dataArray2D.InterpolationMethodForEquidistantSampling_X =
                        VirtualLabAPI.Core.Numerics.InterpolationMethod.FourierFFT;
                    dataArray2D.InterpolationMethodForEquidistantSampling_Y =
                        VirtualLabAPI.Core.Numerics.InterpolationMethod.FourierFFT;
                    return
                        new VirtualLabAPI.Core.FieldRepresentations.ChromaticFieldsSet(dataArray2D, new List<double>(new double[] { wavelength }), type);
                }
                else
                {
                    Globals.DataDisplay.LogError("Data has not been imported as gridded 2D.");
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Import an .ASCII file containing a chromatic 1D field.
        /// </summary>
        /// <remarks>
        /// Possible combinations are numbered:
        /// Item1: Data are 2D (else 1D or Gridless)
        /// Item2: Data are gridded (else gridless)
        /// Item3: Coordinates for gridded data are either equidistant (1D data, Gridless) or coded in data (2D data)
        /// Item4: Data are arranged in columns (else in rows) - only for 1D or gridless data
        /// Item5: Number of data subsets
        /// </remarks>
        /// <param name="firstRow">-1 Assumes that import should start at first row of file.</param>
        /// <param name="lastRow">-1 assumes that import should stop at last row of file.</param>
        public static VirtualLabAPI.Core.FieldRepresentations.ChromaticFieldsSet_1D ImportTextFileIntoChromaticFieldsSet1D(string fileName, List<double> wavelengths,
            VirtualLabAPI.Core.FieldRepresentations.ChromaticFieldsSetType type = VirtualLabAPI.Core.FieldRepresentations.ChromaticFieldsSetType.Electric,
            bool coordinatesAreCodedInData = false, double samplingDistance = 1,
            string commentIndicator = "#", string columnSeparator = " ", string decimalSeparator = ".", string groupSeparator = "",
            int firstRow = -1, int lastRow = -1, int numberOfCharactersToSkip = 0,
            bool expectDataInColumns = true, bool decreasingCoordinates = false)
        {
            // prefer2Dover1D is false here, so data that could be 2D are imported as 1D subsets,
            // one per wavelength.
            VirtualLabAPI.Core.Numerics.DataArrayBase dataArray = ImportTextFileIntoDataArray(fileName, false, coordinatesAreCodedInData, samplingDistance, 1,
                            commentIndicator, columnSeparator, decimalSeparator, groupSeparator,
                            firstRow, lastRow, numberOfCharactersToSkip,
                            false, true, expectDataInColumns, decreasingCoordinates);
            if (dataArray != null)
            {
                if (dataArray is VirtualLabAPI.Core.Numerics.DataArray1D dataArray1D)
                {
                    // Each 1D subset is matched to one wavelength, so their counts must agree; a
                    // mismatch logs both numbers and returns null.
                    if (dataArray1D.DimensionalityOfData != wavelengths.Count)
                    {
                        Globals.DataDisplay.LogError("Wrong number of wavelengths given. Expected: " +
                        dataArray1D.DimensionalityOfData.ToString() + " vs. given: " + wavelengths.Count.ToString());
                        return null;
                    }

                    dataArray1D.InterpolationMethodForEquidistantSampling =
                        VirtualLabAPI.Core.Numerics.InterpolationMethod.FourierFFT;
                    return
                        new VirtualLabAPI.Core.FieldRepresentations.ChromaticFieldsSet_1D(dataArray1D, wavelengths, type);
                }
                else
                {
                    Globals.DataDisplay.LogError("Data has not been imported as 1D.");
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Import a bitmap.
        /// </summary>
        public static VirtualLabAPI.Core.Common.IDocument ImportBitmap(string fileName)
        {
            return VirtualLabAPI.Core.ExportImport.BitmapImport.ImportBitmapToDocument(fileName);  
        }

        /// <summary>
        /// Import an image.
        /// </summary>
        public static VirtualLabAPI.Core.FieldRepresentations.ComplexAmplitude ImportGrayScaleBitmap(string fileName, double minimumValue = 0, double maximumValue = 1,
            VirtualLabAPI.Core.Numerics.FieldQuantity fieldQuantity = VirtualLabAPI.Core.Numerics.FieldQuantity.Amplitude,
            VirtualLabAPI.Core.Numerics.PrecisionMode precision = VirtualLabAPI.Core.Numerics.PrecisionMode.SinglePrecision,
            double? wavelength = null)
        {
            VirtualLabAPI.Core.Numerics.ColorMapping mapping = new VirtualLabAPI.Core.Numerics.ColorMapping
                ();
            mapping.DefineFieldQuantity(fieldQuantity, minimumValue, maximumValue);

            // Without a wavelength the amplitude is electric and uses the global default
            // wavelength; with one it is harmonic at that wavelength. Phase and complex mappings
            // mark the field as complex.
            VirtualLabAPI.Core.FieldRepresentations.AdditionalCAImportParams paras = new VirtualLabAPI.Core.FieldRepresentations.AdditionalCAImportParams()
            {
                ComponentType = wavelength == null ? VirtualLabAPI.Core.FieldRepresentations.ComplexAmplitudeType.Electric :
                VirtualLabAPI.Core.FieldRepresentations.ComplexAmplitudeType.Harmonic,
                IsComplex = fieldQuantity.IsAnyOf(VirtualLabAPI.Core.Numerics.FieldQuantity.Phase_rad, VirtualLabAPI.Core.Numerics.FieldQuantity.Complex),
                Wavelength = wavelength == null ? Globals.Defaults.Wavelength : (double)wavelength
            };

            return VirtualLabAPI.Core.ExportImport.BitmapImport.ImportMonochromaticBitmap(fileName, mapping, paras);
        }

        /// <summary>
        /// Calculates a bitmap of a chromatic field distribution using one of the perceptive color models.
        /// </summary>
        public static Bitmap CalculateBitmapFromChromaticFieldsSet2D(VirtualLabAPI.Core.FieldRepresentations.ChromaticFieldsSet cfs,
            double brightnessFactor, out bool noVisibleWavelength,
            bool interpolated = true, Size? numberOfPixels = null,
            VirtualLabAPI.Core.Numerics.PhysicalValueRange xRange = null, VirtualLabAPI.Core.Numerics.PhysicalValueRange yRange = null)
        {
            Size sizePixel;
            if (numberOfPixels is null)
            {
                // Defaults the bitmap size to one pixel per stored sample and the ranges to the
                // full coordinate extent of the data.
                sizePixel = new Size(cfs.Stored2DDataSets.NoOfDataPoints_X,
                    cfs.Stored2DDataSets.NoOfDataPoints_Y);
            }
            else
            {
                sizePixel = new Size(((Size)numberOfPixels).Width, ((Size)numberOfPixels).Height);
            }

            if (xRange is null)
            {
                xRange = cfs.Stored2DDataSets.GetCoordinateRange_X();
            }
            if (yRange is null)
            {
                yRange = cfs.Stored2DDataSets.GetCoordinateRange_Y();
            }

            return VirtualLabAPI.UI.DataVisualization._2DView.ViewSupport_BitmapCalculation.CalculateBitmapFromChromaticFieldsSet2D(cfs, brightnessFactor, interpolated, sizePixel, xRange, yRange, out noVisibleWavelength);
        }

        /// <summary>
        /// Calculates a bitmap of a 2D data array using one of the perceptive color models.
        /// </summary>
        public static Bitmap CalculateBitmapFromDataArray2D(VirtualLabAPI.Core.Numerics.DataArray2D dataArray, int subsetIndex,
            VirtualLabAPI.Core.Numerics.FieldQuantity fieldQuantity,
            bool interpolated = true, Size? numberOfPixels = null,
            VirtualLabAPI.Core.Numerics.PhysicalValueRange xRange = null, VirtualLabAPI.Core.Numerics.PhysicalValueRange yRange = null,
            double minValue = double.NaN, double maxValue = double.NaN, VirtualLabAPI.UI.DataVisualization._2DView.ColorLookUpTableForDataView2D colorTable = null, Color? colorForUndefined = null, double relativeThresholdForPhaseArtifacts = 0)
        {
            Size sizePixel;
            if (numberOfPixels is null)
            {
                sizePixel = new Size(dataArray.NoOfDataPoints_X,
                    dataArray.NoOfDataPoints_Y);
            }
            else
            {
                sizePixel = new Size(((Size)numberOfPixels).Width, ((Size)numberOfPixels).Height);
            }

            if (xRange is null)
            {
                xRange = dataArray.GetCoordinateRange_X();
            }
            if (yRange is null)
            {
                yRange = dataArray.GetCoordinateRange_Y();
            }

            bool found = false;
            // Only a NaN bound is replaced by the evaluated extreme, so one fixed bound and one
            // automatic bound may be combined; found is passed on to the renderer.
            if (double.IsNaN(minValue) || double.IsNaN(maxValue))
            {
                VirtualLabAPI.Core.Numerics.DataArrayEvaluation.GetMinAndMaxValueCoordinatesForOneSubset(dataArray, subsetIndex, fieldQuantity,
                interpolated ? VirtualLabAPI.UI.DataVisualization.ViewInterpolationMode.Bicubic : VirtualLabAPI.UI.DataVisualization.ViewInterpolationMode.NearestNeighbor,
                null, false, out _, out _, out VirtualLabAPI.Core.Numerics.PhysicalValue minValueX, out VirtualLabAPI.Core.Numerics.PhysicalValue maxValueX, out found);

                if (double.IsNaN(minValue))
                {
                    minValue = minValueX.Value;
                }
                if (double.IsNaN(maxValue))
                {
                    maxValue = maxValueX.Value;
                }
            }

            if (colorTable is null)
            {
                // Picks the default table by the numeric value of the field quantity, so the
                // defaults list must follow that enumeration's order.
                colorTable = Globals.Defaults.ColorLookupTables[(int)fieldQuantity];
            }
            if (colorForUndefined is null)
            {
                colorForUndefined = Globals.Defaults.ColorUndefinedData_2D;
            }

            double maxPhase = 0;
            // The threshold is only applied to phase views of complex data; otherwise maxPhase
            // stays 0. The maximum taken is of intensity, which the renderer receives as the
            // reference for the relative threshold.
            if (relativeThresholdForPhaseArtifacts > 0 && dataArray.IsComplex && fieldQuantity == VirtualLabAPI.Core.Numerics.FieldQuantity.Phase_rad)
            {
                VirtualLabAPI.Core.Numerics.ComplexFieldEvaluation.GetMinMaxValues(dataArray.Data[subsetIndex], VirtualLabAPI.Core.Numerics.FieldQuantity.Intensity, out double _, out maxPhase);
            }

            return VirtualLabAPI.UI.DataVisualization._2DView.ViewSupport_BitmapCalculation.CalculateBitmapFromDataArray2D(dataArray, sizePixel, xRange, yRange,
            interpolated ? VirtualLabAPI.UI.DataVisualization.ViewInterpolationMode.Bicubic : VirtualLabAPI.UI.DataVisualization.ViewInterpolationMode.NearestNeighbor,
            subsetIndex, fieldQuantity, relativeThresholdForPhaseArtifacts, maxPhase, minValue, maxValue, colorTable, (Color)colorForUndefined,
            System.Drawing.Imaging.PixelFormat.Format32bppArgb, ref found);
        }

        /// <summary>
        /// Loads a complex amplitude ,complex field distribution / passive electromagnetic field or active sampling lightfield.
        /// </summary>
        public static VirtualLabAPI.Core.FieldRepresentations.ComplexAmplitude LoadField(string fileName)
        {
            return VirtualLabAPI.Core.FieldRepresentations.ComplexAmplitude.Load(fileName);
        }

        /// <summary>
        /// Loads a complex amplitude set , a set of complex field distributions / a set of passive electromagnetic fields or a set of active sampling lightfields.
        /// </summary>
        public static VirtualLabAPI.Core.FieldRepresentations.HarmonicFieldsSet LoadFieldsSet(string fileName)
        {
            return VirtualLabAPI.Core.FieldRepresentations.HarmonicFieldsSet.Load(fileName);
        }

        /// <summary>
        /// Saves a VirtualLab document.
        /// </summary>
        public static void SaveDocument(VirtualLabAPI.Core.Common.IDocument document, string fileName)
        {
            document.Save(fileName);
        }

        /// <summary>
        /// Converts an optical setup (.VOP) and adjusts the parameters based on a parameter setup file (.VPA).
        /// </summary>
        public static void ProcessOpticalSetup(string fileNameOpticalSetup, string outputFolder, string fileNameParameters = "",
            VirtualLabAPI.Core.Propagation.PropagationEngine? simulationEngine = null, int? analyzerIndex = null,
            bool useSubfolder = false)
        {
            // Always throws, whatever arguments are given.
            throw new NotImplementedException("No simulations should be done during the conversion!");
        }
        #endregion
    }
}
