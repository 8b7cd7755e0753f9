using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using VirtualLab.Programming;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLab.Examples.Programming
{
    /// <summary>
    /// A user program as it runs inside the host program: strings, a log file, text import of a table it
    /// writes (or of the file named as first argument), and geometry. Usage: ProgrammingExample.exe [table.txt]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string folder = Path.Combine(Path.GetTempPath(), "vl-programming-example");
            Directory.CreateDirectory(folder);

            // Strings
            double wavelength = 632.8e-9;
            VL_GUI.WriteLineToMessagesTab("Wavelength: " + VL_Strings.ToString(wavelength, PhysicalProperty.Length, 4));
            VL_GUI.WriteLineToMessagesTab("Pixels: " + VL_Strings.ToString(1048576, true));
            VL_GUI.WriteLineToMessagesTab("Transmission: " + VL_Strings.ToString(new Complex(0.6, -0.8), PhysicalProperty.None, 3)
                + " = " + VL_Strings.ToString(new Complex(0.6, -0.8), PhysicalProperty.None, 3, ComplexToStringConversionFormat.DecimalMagnitudeAndAngle));

            // Text import: a Gaussian written as a table with the x coordinates in the first row and the y
            // coordinates in the first column, and as plain values (or the user's table, for both).
            string table = args.Length > 0 ? args[0] : Path.Combine(folder, "gaussian-coordinates.txt");
            // With an argument, both imports read the same user file.
            string values = args.Length > 0 ? args[0] : Path.Combine(folder, "gaussian-values.txt");
            if (args.Length == 0)
            {
                // The grid is 9 × 7 with a 1 mm waist; the same grid is written once with
                // coordinates and once without.
                WriteGaussianTable(table, 9, 7, 1e-3, true);
                WriteGaussianTable(values, 9, 7, 1e-3, false);
            }
            // Coordinates are read from the first row and column only for the generated table; a
            // user file is imported as plain values.
            DataArrayBase data = VL_Files.ImportTextFileIntoDataArray(table, coordinatesAreCodedInData: args.Length == 0);
            // A result that is neither 2D nor null skips this summary and goes on; only null ends
            // the run, with exit code 1.
            if (data is DataArray2D data2D)
            {
                ComplexField samples = data2D.Data[0];
                double sum = 0;
                for (int x = 0; x < data2D.NoOfDataPoints_X; x++)
                    for (int y = 0; y < data2D.NoOfDataPoints_Y; y++)
                        sum += samples[x, y].Re;
                VL_GUI.WriteLineToMessagesTab("Imported " + data2D.NoOfDataPoints_X + " x " + data2D.NoOfDataPoints_Y + " values, x from "
                    + VL_Strings.ToString(data2D.CoordinateOfFirstDataPoint_X, PhysicalProperty.Length, 3) + " in steps of "
                    + VL_Strings.ToString(data2D.SamplingDistance_X, PhysicalProperty.Length, 3) + ", sum " + VL_Strings.ToString(sum, PhysicalProperty.None, 5));
                VL_GUI.ShowDocument(data2D, "Imported Table");
                Bitmap bitmap = VL_Files.CalculateBitmapFromDataArray2D(data2D, 0, FieldQuantity.Amplitude, false, new Size(90, 70));
                string png = Path.Combine(folder, "table.png");
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                VL_GUI.WriteLineToMessagesTab("Bitmap written: " + png);
            }
            else if (data == null)
                return 1;

            // The plain values as a harmonic field.
            ComplexAmplitude field = VL_Files.ImportTextFileIntoHarmonicField(values, wavelength);
            if (field != null)
                VL_GUI.ShowDocument(field, "Field from Table");

            // Log file: one line per imported field value above half the maximum.
            string log = Path.Combine(folder, "example.log");
            // File.Delete does not throw when the file is missing, so the first run needs no
            // existence check.
            File.Delete(log);
            VL_Files.WriteLineToLogFile(log, "# samples above half maximum in " + Path.GetFileName(table));
            if (field != null)
            {
                double max = 0;
                for (int x = 0; x < field.SamplingPoints.X; x++)
                    for (int y = 0; y < field.SamplingPoints.Y; y++)
                        max = Math.Max(max, field[x, y].Re);
                for (int x = 0; x < field.SamplingPoints.X; x++)
                    for (int y = 0; y < field.SamplingPoints.Y; y++)
                        if (field[x, y].Re > max / 2)
                        {
                            // The x and y indices and the value together make up one line of the
                            // log.
                            VL_Files.WriteToLogFile(log, x + " " + y + " ");
                            VL_Files.WriteLineToLogFile(log, VL_Strings.ToString(field[x, y].Re, PhysicalProperty.None, 4));
                        }
            }
            VL_GUI.WriteLineToMessagesTab("Log file has " + VL_Files.NumberOfLines(log) + " lines; line 2: " + VL_Files.ReadLine(log, Math.Min(2, VL_Files.NumberOfLines(log))));

            // Geometry: a ray from the source hits a tilted plane.
            var source = new Position(new Vector3D(0, 0, 0));
            var ray = new PositionedLine(source, new Vector3D(0, 0.1, 1));
            // The plane passes through z = 0.05 m with its normal tilted 0.2 rad about x. The ray
            // meets it at about (0, 0.0049, 0.0490) m. The path length is ≈ 0.04925 m and the
            // source-to-plane distance is 0.05·cos 0.2 ≈ 0.0490 m.
            var plane = new OrientedPlane(new Position(new Vector3D(0, 0, 0.05)), new Vector3D(0, Math.Sin(0.2), Math.Cos(0.2)));
            Position hit = VL_Math.IntersectionLineAndPlane(ray, plane, out PositionRelationOfGeometricalObjects relation);
            VL_GUI.WriteLineToMessagesTab("Ray meets plane: " + relation + " at " + hit + ", path length "
                + VL_Strings.ToString(VL_Math.PointToPointDistance(source, hit), PhysicalProperty.Length, 4));
            VL_GUI.WriteLineToMessagesTab("Source to plane: " + VL_Strings.ToString(VL_Math.PointToPlaneDistance(source, plane), PhysicalProperty.Length, 4));
            // For the point (0.01, 0, 0.02) m the distance is ≈ 0.0102 m, with the nearest point
            // on the ray ≈ (0, 0.00198, 0.0198) m.
            double offAxis = VL_Math.PointToLineDistance(new Vector3D(0.01, 0, 0.02), ray, out Position foot);
            VL_GUI.WriteLineToMessagesTab("Point to ray: " + VL_Strings.ToString(offAxis, PhysicalProperty.Length, 4) + ", nearest point " + foot);
            // 1.5 lies outside the real domain of acos, so the result is purely imaginary, with
            // magnitude ln(1.5 + √1.25) ≈ 0.9624. asin(0.5) = π/6 ≈ 0.5236.
            VL_GUI.WriteLineToMessagesTab("acos(1.5) = " + VL_Strings.ToString(new Complex(1.5, 0).Acos(), PhysicalProperty.None, 5)
                + ", asin(0.5) = " + VL_Strings.ToString(new Complex(0.5, 0).Asin(), PhysicalProperty.None, 5));
            return 0;
        }

        /// <summary>Writes exp(-(x²+y²)/w²) on an nx × ny grid, with or without the coordinates in the first row and column.</summary>
        static void WriteGaussianTable(string fileName, int nx, int ny, double waist, bool withCoordinates)
        {
            var lines = new List<string> { "# Gaussian amplitude" + (withCoordinates ? ", coordinates in m" : "") };
            // Coordinates are centred on the grid in steps of waist/2. With waist 1 mm, nx = 9
            // gives −2 … +2 mm and ny = 7 gives −1.5 … +1.5 mm.
            Func<int, int, double> coordinate = (i, n) => (i - (n - 1) / 2.0) * waist / 2;
            if (withCoordinates)
                lines.Add("0 " + string.Join(" ", Enumerable.Range(0, nx).Select(i => coordinate(i, nx).ToString("R", CultureInfo.InvariantCulture))));
            for (int j = 0; j < ny; j++)
            {
                double y = coordinate(j, ny);
                // "R" writes each coordinate so it parses back to the same double;
                // InvariantCulture fixes '.' as the decimal separator.
                lines.Add((withCoordinates ? y.ToString("R", CultureInfo.InvariantCulture) + " " : "") + string.Join(" ", Enumerable.Range(0, nx).Select(i =>
                {
                    double x = coordinate(i, nx);
                    // The value is 1 at the centre; at (2 mm, 0) it is exp(−4) ≈ 0.018316.
                    return Math.Exp(-(x * x + y * y) / (waist * waist)).ToString("0.000000", CultureInfo.InvariantCulture);
                })));
            }
            File.WriteAllLines(fileName, lines);
        }
    }
}
