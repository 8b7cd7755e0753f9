// Stand-in for the host API's data array factories and view support (VirtualLabAPI.Core.Numerics.DataArray1D,
// DataArray2D, DataArrayGridLess: Create…_fromComplexArray, coordinate ranges; DataArrayEvaluation: extrema of a
// subset): data arrays from a table indexed [column, row], subsets and coordinates stored as the caller passes them.
using System;
using System.Linq;
using VirtualLabAPI.UI.DataVisualization;

namespace VirtualLabAPI.Core.Numerics
{
    public partial class DataArray1D
    {
        /// <summary>
        /// 1D data from a table [column, row]. In columns, each column is a subset and the rows are the samples;
        /// in rows, the other way round. With equidistantInfo (sampling distance, first coordinate, interpolation)
        /// all columns (rows) are subsets; without it the first column (row) holds the coordinates and
        /// nonequidistantInfo gives the coordinate ending the last interval and the interpolation.
        /// </summary>
        public static DataArray1D CreateDataArray1D_fromComplexArray(Complex[,] data, bool isReal, bool dataInColumns,
            MeasuredQuantity[] quantities, string[] comments, MeasuredQuantity coordinateQuantity, string coordinateComment,
            ExtrapolationInfo extrapolation, ref (double, double, InterpolationMethod)? equidistantInfo,
            (double, InterpolationMethodForNonequidistantData)? nonequidistantInfo)
        {
            int lines = dataInColumns ? data.GetLength(0) : data.GetLength(1);
            int samples = dataInColumns ? data.GetLength(1) : data.GetLength(0);
            Func<int, int, Complex> at = (line, sample) => dataInColumns ? data[line, sample] : data[sample, line];
            int firstSubset = equidistantInfo == null ? 1 : 0;
            var subsets = new ComplexField[lines - firstSubset];
            for (int s = 0; s < subsets.Length; s++)
            {
                subsets[s] = new ComplexField(new Vector(samples, 1), !isReal);
                for (int i = 0; i < samples; i++)
                    subsets[s][i, 0] = at(s + firstSubset, i);
            }
            PhysicalProperty[] properties = quantities.Select(q => q.PhysicalProperty).ToArray();
            DataArray1D result;
            if (equidistantInfo != null)
                result = new DataArray1D(new ComplexField1DArray(subsets), properties, comments, equidistantInfo.Value.Item1, equidistantInfo.Value.Item2,
                    coordinateQuantity.PhysicalProperty, coordinateComment, extrapolation, equidistantInfo.Value.Item3);
            else
            {
                var coordinates = new CFieldDerivative1DReal(samples);
                for (int i = 0; i < samples; i++)
                    coordinates[i] = at(0, i).Re;
                result = new DataArray1D(new ComplexField1DArray(subsets), properties, comments, coordinates,
                    coordinateQuantity.PhysicalProperty, coordinateComment, nonequidistantInfo?.Item1 ?? double.NaN);
                result.Extrapolation = extrapolation;
                if (nonequidistantInfo != null)
                    result.InterpolationMethodForNonequidistantSampling = nonequidistantInfo.Value.Item2;
            }
            result.MeasuredQuantitiesOfDataEntries = quantities;
            result.IsComplex = !isReal;
            return result;
        }
    }

    public partial class DataArray2D
    {
        /// <summary>From the first to the last data point's x coordinate.</summary>
        public PhysicalValueRange GetCoordinateRange_X()
        {
            return new PhysicalValueRange(CoordinateOfFirstDataPoint_X, CoordinateOfFirstDataPoint_X + (NoOfDataPoints_X - 1) * SamplingDistance_X, PhysicalPropertyOf_X_Coordinates);
        }

        /// <summary>From the first to the last data point's y coordinate.</summary>
        public PhysicalValueRange GetCoordinateRange_Y()
        {
            return new PhysicalValueRange(CoordinateOfFirstDataPoint_Y, CoordinateOfFirstDataPoint_Y + (NoOfDataPoints_Y - 1) * SamplingDistance_Y, PhysicalPropertyOf_Y_Coordinates);
        }

        /// <summary>
        /// 2D data (one subset) from a table [x = column, y = row]. With equidistantInfo (dx, first x, interpolation,
        /// dy, first y, interpolation) the whole table is data; without it the first row holds the x coordinates and
        /// the first column the y coordinates (the corner is unused), and nonequidistantInfo gives the coordinates
        /// ending the last intervals: the grid starts at the first coordinates with the mean sampling distances.
        /// </summary>
        public static DataArray2D CreateDataArray2D_fromComplexArray(Complex[,] data, bool isReal, MeasuredQuantity quantity, string comment,
            MeasuredQuantity xQuantity, string xComment, MeasuredQuantity yQuantity, string yComment, ExtrapolationInfo extrapolation,
            ref (double, double, InterpolationMethod, double, double, InterpolationMethod)? equidistantInfo,
            (double, InterpolationMethodForNonequidistantData, double, InterpolationMethodForNonequidistantData)? nonequidistantInfo)
        {
            int skip = equidistantInfo == null ? 1 : 0;
            int nx = data.GetLength(0) - skip, ny = data.GetLength(1) - skip;
            var field = new ComplexField(new Vector(nx, ny), !isReal);
            for (int x = 0; x < nx; x++)
                for (int y = 0; y < ny; y++)
                    field[x, y] = data[x + skip, y + skip];
            double dx, x0, dy, y0;
            InterpolationMethod mx = InterpolationMethod.Linear, my = InterpolationMethod.Linear;
            if (equidistantInfo != null)
                (dx, x0, mx, dy, y0, my) = equidistantInfo.Value;
            else
            {
                x0 = data[1, 0].Re;
                y0 = data[0, 1].Re;
                double xEnd = nonequidistantInfo?.Item1 ?? 2 * data[nx, 0].Re - data[Math.Max(1, nx - 1), 0].Re;
                double yEnd = nonequidistantInfo?.Item3 ?? 2 * data[0, ny].Re - data[0, Math.Max(1, ny - 1)].Re;
                dx = (xEnd - x0) / nx;
                dy = (yEnd - y0) / ny;
            }
            var result = new DataArray2D(new ComplexFieldArray(field), new[] { quantity.PhysicalProperty }, new[] { comment },
                dx, x0, xQuantity.PhysicalProperty, xComment, dy, y0, yQuantity.PhysicalProperty, yComment, extrapolation, mx, my);
            result.MeasuredQuantitiesOfDataEntries = new[] { quantity };
            result.IsComplex = !isReal;
            return result;
        }
    }

    public partial class DataArrayGridLess
    {
        /// <summary>
        /// Gridless data from a table [column, row]. In columns, each row is a point: x, y, then one value per
        /// subset; in rows, each column is a point.
        /// </summary>
        public static DataArrayGridLess CreateDataArrayGridless2D_fromComplexArray(Complex[,] data, bool isReal, bool dataInColumns,
            MeasuredQuantity[] quantities, string[] comments, MeasuredQuantity xQuantity, string xComment,
            MeasuredQuantity yQuantity, string yComment)
        {
            int points = dataInColumns ? data.GetLength(1) : data.GetLength(0);
            Func<int, int, Complex> at = (entry, point) => dataInColumns ? data[entry, point] : data[point, entry];
            var coordinates = new ComplexField(new Vector(2, points), false);
            var subsets = new ComplexField[quantities.Length];
            for (int s = 0; s < subsets.Length; s++)
                subsets[s] = new ComplexField(new Vector(points, 1), !isReal);
            for (int i = 0; i < points; i++)
            {
                coordinates[0, i] = at(0, i).Re;
                coordinates[1, i] = at(1, i).Re;
                for (int s = 0; s < subsets.Length; s++)
                    subsets[s][i, 0] = at(2 + s, i);
            }
            var result = new DataArrayGridLess(coordinates, new[] { xQuantity.PhysicalProperty, yQuantity.PhysicalProperty }, new[] { xComment, yComment },
                new ComplexField1DArray(subsets), quantities.Select(q => q.PhysicalProperty).ToArray(), comments);
            result.MeasuredQuantitiesOfDataEntries = quantities;
            result.IsComplex = !isReal;
            return result;
        }
    }

    public static partial class DataArrayEvaluation
    {
        /// <summary>
        /// Minimum and maximum of the field quantity over one subset's samples (within the ranges [x, y] if given),
        /// with their coordinates; NaN samples are skipped; found is false when no sample has a value.
        /// </summary>
        public static void GetMinAndMaxValueCoordinatesForOneSubset(DataArray2D dataArray, int subsetIndex, FieldQuantity fieldQuantity,
            ViewInterpolationMode interpolationMode, PhysicalValueRange[] ranges, bool onlyPositiveValues,
            out VectorD minimumPosition, out VectorD maximumPosition, out PhysicalValue minimum, out PhysicalValue maximum, out bool found)
        {
            double min = double.NaN, max = double.NaN;
            minimumPosition = maximumPosition = new VectorD(double.NaN, double.NaN);
            ComplexField field = dataArray.Data[subsetIndex];
            for (int ix = 0; ix < dataArray.NoOfDataPoints_X; ix++)
                for (int iy = 0; iy < dataArray.NoOfDataPoints_Y; iy++)
                {
                    var position = new VectorD(dataArray.CoordinateOfFirstDataPoint_X + ix * dataArray.SamplingDistance_X,
                        dataArray.CoordinateOfFirstDataPoint_Y + iy * dataArray.SamplingDistance_Y);
                    if (ranges != null && (position.X < ranges[0].Minimum || position.X > ranges[0].Maximum || position.Y < ranges[1].Minimum || position.Y > ranges[1].Maximum))
                        continue;
                    double v = field[ix, iy].EvaluateFielQuantity(fieldQuantity);
                    if (double.IsNaN(v) || (onlyPositiveValues && v <= 0))
                        continue;
                    if (!(v >= min)) { min = v; minimumPosition = position; }
                    if (!(v <= max)) { max = v; maximumPosition = position; }
                }
            found = !double.IsNaN(min);
            PhysicalProperty property = dataArray.MeasuredQuantitiesOfDataEntries[subsetIndex].PhysicalProperty;
            minimum = new PhysicalValue(min, property, "Minimum");
            maximum = new PhysicalValue(max, property, "Maximum");
        }
    }
}
