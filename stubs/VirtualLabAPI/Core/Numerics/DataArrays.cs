// Stand-in for the host API's data arrays (VirtualLabAPI.Core.Numerics.DataArrayBase, DataArray1D,
// DataArray2D, DataArrayGridLess): subsets of complex samples with physical coordinates.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace VirtualLabAPI.Core.Numerics
{
    /// <summary>How data are continued outside their coordinate range.</summary>
    public enum ExtrapolationType { ConstantValue }

    [Serializable]
    public class ExtrapolationInfo
    {
        public ExtrapolationType Type { get; }
        public Complex Value { get; }
        public ExtrapolationInfo(ExtrapolationType type, Complex value) { Type = type; Value = value; }
    }

    /// <summary>The 2D subsets of a 2D data array.</summary>
    [Serializable]
    public class ComplexFieldArray
    {
        readonly List<ComplexField> _fields;

        public ComplexFieldArray(params ComplexField[] fields) { _fields = new List<ComplexField>(fields); }

        public ComplexField this[long index]
        {
            get { return _fields[(int)index]; }
            set { _fields[(int)index] = value; }
        }

        public int Length { get { return _fields.Count; } }

        internal ComplexFieldArray Copy()
        {
            ComplexField[] f = new ComplexField[_fields.Count];
            for (int i = 0; i < f.Length; i++) f[i] = new ComplexField(_fields[i]);
            return new ComplexFieldArray(f);
        }
    }

    /// <summary>Common part of all data arrays: one comment and measured quantity per subset.</summary>
    [Serializable]
    public abstract class DataArrayBase : ICloneable, VirtualLabAPI.Core.Common.IDocument
    {
        /// <summary>Key of the wavelength in <see cref="AdditionalInformation"/>.</summary>
        public const string AdditionalInfoName_SingleWavelength = "SingleWavelength";

        public string[] CommentsOfDataEntries { get; set; }

        public MeasuredQuantity[] MeasuredQuantitiesOfDataEntries { get; set; }

        public Dictionary<string, object> AdditionalInformation { get; set; }

        public PhysicalMeaning PhysicalMeaning { get; set; }

        /// <summary>Number of subsets.</summary>
        public int DimensionalityOfData { get { return CommentsOfDataEntries.Length; } }

        public bool IsComplex { get; set; }

        protected void SetEntries(PhysicalProperty[] quantities, string[] comments, int count)
        {
            CommentsOfDataEntries = new string[count];
            MeasuredQuantitiesOfDataEntries = new MeasuredQuantity[count];
            for (int i = 0; i < count; i++)
            {
                CommentsOfDataEntries[i] = comments != null && i < comments.Length ? comments[i] : "";
                MeasuredQuantitiesOfDataEntries[i] = new MeasuredQuantity(quantities != null && i < quantities.Length ? quantities[i] : PhysicalProperty.Undefined);
            }
        }

        protected void CopyEntries(DataArrayBase other)
        {
            CommentsOfDataEntries = (string[])other.CommentsOfDataEntries.Clone();
            MeasuredQuantitiesOfDataEntries = (MeasuredQuantity[])other.MeasuredQuantitiesOfDataEntries.Clone();
            AdditionalInformation = other.AdditionalInformation == null ? null : new Dictionary<string, object>(other.AdditionalInformation);
            PhysicalMeaning = other.PhysicalMeaning;
            IsComplex = other.IsComplex;
        }

        public abstract object Clone();

        /// <summary>Writes the data array to a file (binary serialization).</summary>
        public void Save(string fileName)
        {
            using (Stream s = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                new BinaryFormatter().Serialize(s, this);
        }

        internal static Complex Lerp(Complex a, Complex b, double t) { return a * (1 - t) + b * t; }

        /// <summary>Index position (fractional) of a coordinate on an equidistant axis, clamped to the axis.</summary>
        internal static double FractionalIndex(double coordinate, double first, double step, int n, out bool inside)
        {
            double f = step == 0 ? 0 : (coordinate - first) / step;
            inside = f >= -0.5 && f <= n - 0.5;
            return Math.Max(0, Math.Min(n - 1, f));
        }
    }

    /// <summary>1D data: subsets over one coordinate, equidistant or given point by point.</summary>
    [Serializable]
    public partial class DataArray1D : DataArrayBase
    {
        double[] _coordinates;   // null for equidistant data

        public ComplexField1DArray Data { get; private set; }
        public double SamplingDistance { get; private set; }
        public double CoordinateOfFirstDataPoint { get; private set; }
        public PhysicalProperty PhysicalPropertyOfCoordinates { get; private set; }
        public string CommentOfCoordinates { get; private set; }
        public InterpolationMethod InterpolationMethodForEquidistantSampling { get; set; }
        public InterpolationMethodForNonequidistantData InterpolationMethodForNonequidistantSampling { get; set; }
        public ExtrapolationInfo Extrapolation { get; private set; }

        public int NoOfDataPoints { get { return Data[0].SamplingPointsOneD; } }

        /// <summary>Equidistant 1D data from its subsets.</summary>
        public DataArray1D(ComplexField1DArray data, PhysicalProperty[] quantities, string[] comments,
            double samplingDistance, double coordinateOfFirstDataPoint, PhysicalProperty physicalPropertyOfCoordinates,
            string commentOfCoordinates, ExtrapolationInfo extrapolation, InterpolationMethod interpolationMethod)
        {
            Data = data;
            SetEntries(quantities, comments, data.Length);
            SamplingDistance = samplingDistance;
            CoordinateOfFirstDataPoint = coordinateOfFirstDataPoint;
            PhysicalPropertyOfCoordinates = physicalPropertyOfCoordinates;
            CommentOfCoordinates = commentOfCoordinates;
            Extrapolation = extrapolation;
            InterpolationMethodForEquidistantSampling = interpolationMethod;
            IsComplex = true;
        }

        /// <summary>Equidistant real 1D data with one subset.</summary>
        public DataArray1D(double[] values, PhysicalProperty quantity, string comment,
            double samplingDistance, double coordinateOfFirstDataPoint, PhysicalProperty physicalPropertyOfCoordinates,
            string commentOfCoordinates, ExtrapolationInfo extrapolation, InterpolationMethod interpolationMethod)
            : this(new ComplexField1DArray(new CFieldDerivative1DReal(values)), new[] { quantity }, new[] { comment },
                  samplingDistance, coordinateOfFirstDataPoint, physicalPropertyOfCoordinates, commentOfCoordinates, extrapolation, interpolationMethod)
        {
            IsComplex = false;
        }

        /// <summary>Nonequidistant 1D data: the coordinates of the points and the coordinate that ends the last interval.</summary>
        public DataArray1D(ComplexField1DArray data, PhysicalProperty[] quantities, string[] comments,
            CFieldDerivative1DReal coordinates, PhysicalProperty physicalPropertyOfCoordinates, string commentOfCoordinates,
            double endCoordinate)
        {
            Data = data;
            SetEntries(quantities, comments, data.Length);
            _coordinates = new double[coordinates.SamplingPointsOneD];
            for (int i = 0; i < _coordinates.Length; i++) _coordinates[i] = coordinates[i];
            CoordinateOfFirstDataPoint = _coordinates[0];
            SamplingDistance = _coordinates.Length > 1 ? (endCoordinate - _coordinates[0]) / _coordinates.Length : 0;
            PhysicalPropertyOfCoordinates = physicalPropertyOfCoordinates;
            CommentOfCoordinates = commentOfCoordinates;
            IsComplex = true;
        }

        public DataArray1D(DataArray1D other)
        {
            Data = other.Data.Copy();
            CopyEntries(other);
            _coordinates = other._coordinates == null ? null : (double[])other._coordinates.Clone();
            SamplingDistance = other.SamplingDistance;
            CoordinateOfFirstDataPoint = other.CoordinateOfFirstDataPoint;
            PhysicalPropertyOfCoordinates = other.PhysicalPropertyOfCoordinates;
            CommentOfCoordinates = other.CommentOfCoordinates;
            Extrapolation = other.Extrapolation;
            InterpolationMethodForEquidistantSampling = other.InterpolationMethodForEquidistantSampling;
            InterpolationMethodForNonequidistantSampling = other.InterpolationMethodForNonequidistantSampling;
        }

        public override object Clone() { return new DataArray1D(this); }

        internal bool IsEquidistant { get { return _coordinates == null; } }

        internal double Coordinate(int index)
        {
            return _coordinates != null ? _coordinates[index] : CoordinateOfFirstDataPoint + index * SamplingDistance;
        }

        public PhysicalValue CoordinateOfDataPointIndex(long index)
        {
            return new PhysicalValue(Coordinate((int)index), PhysicalPropertyOfCoordinates, CommentOfCoordinates);
        }

        /// <summary>Index of the data point at (or, if <paramref name="round"/>, nearest to) a coordinate.</summary>
        public long IndexOfDataPointAtCoordinate(double coordinate, bool round, ref bool hit)
        {
            double f = fractionalIndex(coordinate, out bool inside);
            hit = inside;
            return round ? (long)Math.Round(f) : (long)Math.Floor(f);
        }

        double fractionalIndex(double coordinate, out bool inside)
        {
            if (_coordinates == null)
                return FractionalIndex(coordinate, CoordinateOfFirstDataPoint, SamplingDistance, NoOfDataPoints, out inside);
            int n = _coordinates.Length;
            inside = coordinate >= _coordinates[0] && coordinate <= _coordinates[n - 1];
            if (coordinate <= _coordinates[0] || n == 1) return 0;
            for (int i = 1; i < n; i++)
                if (coordinate <= _coordinates[i])
                    return i - 1 + (coordinate - _coordinates[i - 1]) / (_coordinates[i] - _coordinates[i - 1]);
            return n - 1;
        }

        /// <summary>Values of all subsets at a coordinate (linear, or nearest neighbour).</summary>
        public Complex[] PointInterpolation(double coordinate, bool extrapolate, out long indexOfNearestPoint, out bool inside)
        {
            double f = fractionalIndex(coordinate, out inside);
            indexOfNearestPoint = (long)Math.Round(f);
            Complex[] r = new Complex[Data.Length];
            int i0 = (int)Math.Floor(f);
            int i1 = Math.Min(i0 + 1, NoOfDataPoints - 1);
            for (int s = 0; s < r.Length; s++)
            {
                if (!inside && !extrapolate && Extrapolation != null)
                    r[s] = Extrapolation.Value;
                else if (IsEquidistant && InterpolationMethodForEquidistantSampling == InterpolationMethod.NearestNeighbor)
                    r[s] = Data[s][(int)indexOfNearestPoint];
                else
                    r[s] = Lerp(Data[s][i0], Data[s][i1], f - i0);
            }
            return r;
        }
    }

    /// <summary>2D equidistant data: subsets over an X-Y grid.</summary>
    [Serializable]
    public partial class DataArray2D : DataArrayBase
    {
        public ComplexFieldArray Data { get; private set; }
        public double SamplingDistance_X { get; private set; }
        public double SamplingDistance_Y { get; private set; }
        public double CoordinateOfFirstDataPoint_X { get; private set; }
        public double CoordinateOfFirstDataPoint_Y { get; private set; }
        public PhysicalProperty PhysicalPropertyOf_X_Coordinates { get; private set; }
        public PhysicalProperty PhysicalPropertyOf_Y_Coordinates { get; private set; }
        public string CommentOfCoordinates_X { get; private set; }
        public string CommentOfCoordinates_Y { get; private set; }
        public InterpolationMethod InterpolationMethodForEquidistantSampling_X { get; set; }
        public InterpolationMethod InterpolationMethodForEquidistantSampling_Y { get; set; }
        public ExtrapolationInfo Extrapolation { get; private set; }

        public int NoOfDataPoints_X { get { return Data[0].SamplingPoints.X; } }
        public int NoOfDataPoints_Y { get { return Data[0].SamplingPoints.Y; } }

        public DataArray2D(ComplexFieldArray data, PhysicalProperty[] quantities, string[] comments,
            double samplingDistanceX, double coordinateOfFirstDataPointX, PhysicalProperty physicalPropertyX, string commentX,
            double samplingDistanceY, double coordinateOfFirstDataPointY, PhysicalProperty physicalPropertyY, string commentY,
            ExtrapolationInfo extrapolation = null, InterpolationMethod interpolationMethodX = InterpolationMethod.Linear,
            InterpolationMethod interpolationMethodY = InterpolationMethod.Linear)
        {
            Data = data;
            SetEntries(quantities, comments, data.Length);
            SamplingDistance_X = samplingDistanceX;
            CoordinateOfFirstDataPoint_X = coordinateOfFirstDataPointX;
            PhysicalPropertyOf_X_Coordinates = physicalPropertyX;
            CommentOfCoordinates_X = commentX;
            SamplingDistance_Y = samplingDistanceY;
            CoordinateOfFirstDataPoint_Y = coordinateOfFirstDataPointY;
            PhysicalPropertyOf_Y_Coordinates = physicalPropertyY;
            CommentOfCoordinates_Y = commentY;
            Extrapolation = extrapolation;
            InterpolationMethodForEquidistantSampling_X = interpolationMethodX;
            InterpolationMethodForEquidistantSampling_Y = interpolationMethodY;
            IsComplex = true;
        }

        public DataArray2D(DataArray2D other)
        {
            Data = other.Data.Copy();
            CopyEntries(other);
            SamplingDistance_X = other.SamplingDistance_X;
            SamplingDistance_Y = other.SamplingDistance_Y;
            CoordinateOfFirstDataPoint_X = other.CoordinateOfFirstDataPoint_X;
            CoordinateOfFirstDataPoint_Y = other.CoordinateOfFirstDataPoint_Y;
            PhysicalPropertyOf_X_Coordinates = other.PhysicalPropertyOf_X_Coordinates;
            PhysicalPropertyOf_Y_Coordinates = other.PhysicalPropertyOf_Y_Coordinates;
            CommentOfCoordinates_X = other.CommentOfCoordinates_X;
            CommentOfCoordinates_Y = other.CommentOfCoordinates_Y;
            Extrapolation = other.Extrapolation;
            InterpolationMethodForEquidistantSampling_X = other.InterpolationMethodForEquidistantSampling_X;
            InterpolationMethodForEquidistantSampling_Y = other.InterpolationMethodForEquidistantSampling_Y;
        }

        public override object Clone() { return new DataArray2D(this); }

        public PhysicalValue CoordinateOfDataPointIndex_X(long index)
        {
            return new PhysicalValue(CoordinateOfFirstDataPoint_X + index * SamplingDistance_X, PhysicalPropertyOf_X_Coordinates, CommentOfCoordinates_X);
        }

        public PhysicalValue CoordinateOfDataPointIndex_Y(long index)
        {
            return new PhysicalValue(CoordinateOfFirstDataPoint_Y + index * SamplingDistance_Y, PhysicalPropertyOf_Y_Coordinates, CommentOfCoordinates_Y);
        }

        public long IndexOfDataPointAtCoordinate_X(double coordinate, bool round, ref bool hit)
        {
            double f = FractionalIndex(coordinate, CoordinateOfFirstDataPoint_X, SamplingDistance_X, NoOfDataPoints_X, out hit);
            return round ? (long)Math.Round(f) : (long)Math.Floor(f);
        }

        public long IndexOfDataPointAtCoordinate_Y(double coordinate, bool round, ref bool hit)
        {
            double f = FractionalIndex(coordinate, CoordinateOfFirstDataPoint_Y, SamplingDistance_Y, NoOfDataPoints_Y, out hit);
            return round ? (long)Math.Round(f) : (long)Math.Floor(f);
        }

        /// <summary>Values of all subsets at a point (bilinear, or nearest neighbour); constant extrapolation outside.</summary>
        public Complex[] PointInterpolation(VectorD position)
        {
            double fx = FractionalIndex(position.X, CoordinateOfFirstDataPoint_X, SamplingDistance_X, NoOfDataPoints_X, out bool inX);
            double fy = FractionalIndex(position.Y, CoordinateOfFirstDataPoint_Y, SamplingDistance_Y, NoOfDataPoints_Y, out bool inY);
            bool nearest = InterpolationMethodForEquidistantSampling_X == InterpolationMethod.NearestNeighbor;
            int x0 = nearest ? (int)Math.Round(fx) : (int)Math.Floor(fx), y0 = nearest ? (int)Math.Round(fy) : (int)Math.Floor(fy);
            int x1 = Math.Min(x0 + 1, NoOfDataPoints_X - 1), y1 = Math.Min(y0 + 1, NoOfDataPoints_Y - 1);
            Complex[] r = new Complex[Data.Length];
            for (int s = 0; s < r.Length; s++)
            {
                ComplexField f = Data[s];
                if ((!inX || !inY) && Extrapolation != null)
                    r[s] = Extrapolation.Value;
                else if (nearest)
                    r[s] = f[x0, y0];
                else
                    r[s] = Lerp(Lerp(f[x0, y0], f[x1, y0], fx - x0), Lerp(f[x0, y1], f[x1, y1], fx - x0), fy - y0);
            }
            return r;
        }
    }

    /// <summary>Gridless data: subsets given at scattered 2D points.</summary>
    [Serializable]
    public partial class DataArrayGridLess : DataArrayBase
    {
        /// <summary>The coordinates: a 2×N field, X in column 0 and Y in column 1.</summary>
        public ComplexField Coordinates { get; private set; }
        public ComplexField1DArray Data { get; private set; }
        public PhysicalProperty[] PhysicalPropertiesOfCoordinates { get; private set; }
        public string[] CommentsOfCoordinates { get; private set; }

        public int NoOfDataPoints { get { return Coordinates.SamplingPoints.Y; } }

        public DataArrayGridLess(ComplexField coordinates, PhysicalProperty[] coordinateProperties, string[] coordinateComments,
            ComplexField1DArray data, PhysicalProperty[] quantities, string[] comments)
        {
            Coordinates = coordinates;
            PhysicalPropertiesOfCoordinates = coordinateProperties;
            CommentsOfCoordinates = coordinateComments;
            Data = data;
            SetEntries(quantities, comments, data.Length);
            IsComplex = true;
        }

        DataArrayGridLess(DataArrayGridLess other)
        {
            Coordinates = new ComplexField(other.Coordinates);
            PhysicalPropertiesOfCoordinates = other.PhysicalPropertiesOfCoordinates;
            CommentsOfCoordinates = other.CommentsOfCoordinates;
            Data = other.Data.Copy();
            CopyEntries(other);
        }

        public override object Clone() { return new DataArrayGridLess(this); }
    }
}
