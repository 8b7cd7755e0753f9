// Stand-in for the host API's data array operations (VirtualLabAPI.Core.SupportFunctions.DataArrayManipulations):
// Fourier transform of equidistant 1D/2D data arrays (centred FFT, coordinates in wave numbers) and appending subsets.
using System;
using System.Linq;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.Core.SupportFunctions
{
    public static class DataArrayManipulations
    {
        /// <summary>
        /// The Fourier transform of every subset of an equidistant 1D or 2D data array: forward
        /// F(k) = dx·Σ f(x)·exp(-i k x) on the wave numbers k = (i - N/2)·2π/(N·dx) (rad/m); <paramref name="inverse"/>
        /// f(x) = dk/(2π)·Σ F(k)·exp(+i k x) on x = (i - N/2)·2π/(N·dk). A forward and an inverse transform give back
        /// the data of an array centred at zero. <paramref name="inPlace"/>: the input array takes the result as well.
        /// </summary>
        public static DataArrayBase FourierTransformationOfDataArray(DataArrayBase dataArray, bool inPlace, bool inverse)
        {
            PhysicalProperty coordinates = inverse ? PhysicalProperty.Length : PhysicalProperty.Wavenumber;
            if (dataArray is DataArray1D da1)
            {
                int n = da1.NoOfDataPoints;
                double d = 2 * Math.PI / (n * da1.SamplingDistance);
                double scale = inverse ? da1.SamplingDistance / (2 * Math.PI) : da1.SamplingDistance;
                var subsets = new ComplexFieldDerivative1D[da1.DimensionalityOfData];
                for (int s = 0; s < subsets.Length; s++)
                    subsets[s] = new ComplexFieldDerivative1D(transformed(da1.Data[s], inverse, false, scale));
                var result = new DataArray1D(new ComplexField1DArray(subsets), quantities(da1), da1.CommentsOfDataEntries,
                    d, -(n / 2) * d, coordinates, inverse ? "x" : "kx", da1.Extrapolation, da1.InterpolationMethodForEquidistantSampling);
                if (inPlace)
                    for (int s = 0; s < subsets.Length; s++) copy(subsets[s], da1.Data[s]);
                return result;
            }
            if (dataArray is DataArray2D da2)
            {
                int nx = da2.NoOfDataPoints_X, ny = da2.NoOfDataPoints_Y;
                double dX = 2 * Math.PI / (nx * da2.SamplingDistance_X), dY = 2 * Math.PI / (ny * da2.SamplingDistance_Y);
                double scale = da2.SamplingDistance_X * da2.SamplingDistance_Y;
                if (inverse)
                    scale /= 4 * Math.PI * Math.PI;
                var subsets = new ComplexField[da2.DimensionalityOfData];
                for (int s = 0; s < subsets.Length; s++)
                    subsets[s] = transformed(da2.Data[s], inverse, true, scale);
                var result = new DataArray2D(new ComplexFieldArray(subsets), quantities(da2), da2.CommentsOfDataEntries,
                    dX, -(nx / 2) * dX, coordinates, inverse ? "x" : "kx",
                    dY, -(ny / 2) * dY, coordinates, inverse ? "y" : "ky",
                    da2.Extrapolation, da2.InterpolationMethodForEquidistantSampling_X, da2.InterpolationMethodForEquidistantSampling_Y);
                if (inPlace)
                    for (int s = 0; s < subsets.Length; s++) copy(subsets[s], da2.Data[s]);
                return result;
            }
            throw new ArgumentException("Only equidistant 1D and 2D data arrays can be Fourier transformed.");
        }

        /// <summary>
        /// A copy of <paramref name="target"/> with the subsets <paramref name="subsetIndices"/> of <paramref name="source"/>
        /// appended; both must be of the same kind and sampling (else null and the reason in <paramref name="errorMessage"/>).
        /// </summary>
        public static DataArrayBase AppendSubsetsFromAnotherDataArray(DataArrayBase target, DataArrayBase source, int[] subsetIndices, out string errorMessage)
        {
            errorMessage = "";
            string[] comments = target.CommentsOfDataEntries.Concat(subsetIndices.Select(i => source.CommentsOfDataEntries[i])).ToArray();
            PhysicalProperty[] properties = quantities(target).Concat(subsetIndices.Select(i => quantities(source)[i])).ToArray();
            if (target is DataArray1D t1 && source is DataArray1D s1 && t1.NoOfDataPoints == s1.NoOfDataPoints)
            {
                var subsets = Enumerable.Range(0, t1.DimensionalityOfData).Select(i => t1.Data[i])
                    .Concat(subsetIndices.Select(i => s1.Data[i])).Select(f => new ComplexFieldDerivative1D(f)).ToArray();
                return new DataArray1D(new ComplexField1DArray(subsets), properties, comments, t1.SamplingDistance, t1.CoordinateOfFirstDataPoint,
                    t1.PhysicalPropertyOfCoordinates, t1.CommentOfCoordinates, t1.Extrapolation, t1.InterpolationMethodForEquidistantSampling);
            }
            if (target is DataArray2D t2 && source is DataArray2D s2 && t2.NoOfDataPoints_X == s2.NoOfDataPoints_X && t2.NoOfDataPoints_Y == s2.NoOfDataPoints_Y)
            {
                var subsets = Enumerable.Range(0, t2.DimensionalityOfData).Select(i => t2.Data[i])
                    .Concat(subsetIndices.Select(i => s2.Data[i])).Select(f => new ComplexField(f)).ToArray();
                return new DataArray2D(new ComplexFieldArray(subsets), properties, comments,
                    t2.SamplingDistance_X, t2.CoordinateOfFirstDataPoint_X, t2.PhysicalPropertyOf_X_Coordinates, t2.CommentOfCoordinates_X,
                    t2.SamplingDistance_Y, t2.CoordinateOfFirstDataPoint_Y, t2.PhysicalPropertyOf_Y_Coordinates, t2.CommentOfCoordinates_Y,
                    t2.Extrapolation, t2.InterpolationMethodForEquidistantSampling_X, t2.InterpolationMethodForEquidistantSampling_Y);
            }
            errorMessage = "The data arrays differ in kind or sampling.";
            return null;
        }

        static ComplexField transformed(ComplexField field, bool inverse, bool twoD, double scale)
        {
            var copy = new ComplexField(field.SamplingPoints, true);
            for (int i = 0; i < field.SamplingPointsOneD; i++) copy[i] = field[i];
            FFT.Centered(copy, inverse, twoD, scale);
            return copy;
        }

        static void copy(ComplexField from, ComplexField to)
        {
            to.IsComplex = true;
            for (int i = 0; i < from.SamplingPointsOneD; i++) to[i] = from[i];
        }

        static PhysicalProperty[] quantities(DataArrayBase dataArray)
        {
            return dataArray.MeasuredQuantitiesOfDataEntries.Select(q => q.PhysicalProperty).ToArray();
        }
    }
}
