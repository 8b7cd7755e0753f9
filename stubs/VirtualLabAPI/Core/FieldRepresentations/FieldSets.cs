// Stand-in for the host API's field sets and component enums (VirtualLabAPI.Core.FieldRepresentations):
// HarmonicFieldsSet (fields of several wavelengths), ChromaticFieldsSet/_1D (data subsets per wavelength),
// VectorialComponent(s).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.Core.FieldRepresentations
{
    /// <summary>One vectorial component of the electric field.</summary>
    public enum VectorialComponent { Ex, Ey, Ez }

    /// <summary>A selection of vectorial components.</summary>
    [Flags]
    public enum VectorialComponents
    {
        [Description("Ex")] Ex = 1,
        [Description("Ey")] Ey = 2,
        [Description("Ez")] Ez = 4,
        [Description("Ex and Ey")] ExEy = Ex | Ey,
    }

    /// <summary>A set of harmonic fields, e.g. of several wavelengths.</summary>
    [Serializable]
    public class HarmonicFieldsSet : FieldRepresentationObject, VirtualLabAPI.Core.Common.IDocument
    {
        readonly List<ComplexAmplitude> _fields = new List<ComplexAmplitude>();

        public HarmonicFieldsSet() { }

        /// <summary>A copy of the set with copies of its fields.</summary>
        public HarmonicFieldsSet(HarmonicFieldsSet other)
        {
            foreach (ComplexAmplitude f in other._fields) _fields.Add(new ComplexAmplitude(f));
        }

        public HarmonicFieldsSet(IEnumerable<ComplexAmplitude> fields) { _fields.AddRange(fields); }

        public override object Clone() { return new HarmonicFieldsSet(this); }

        public int Count { get { return _fields.Count; } }

        public ComplexAmplitude this[int index]
        {
            get { return _fields[index]; }
            set { _fields[index] = value; }
        }

        public void Add(ComplexAmplitude field) { _fields.Add(field); }

        /// <summary>The wavelengths of the fields, ascending.</summary>
        public List<double> GetSortedListOfWavelength()
        {
            return _fields.Select(f => f.Wavelength).Distinct().OrderBy(w => w).ToList();
        }

        public void Save(string fileName)
        {
            using (Stream s = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                new BinaryFormatter().Serialize(s, this);
        }

        public static HarmonicFieldsSet Load(string fileName)
        {
            using (Stream s = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                return (HarmonicFieldsSet)new BinaryFormatter().Deserialize(s);
        }
    }

    /// <summary>What the subsets of a chromatic fields set hold.</summary>
    public enum ChromaticFieldsSetType { Electric }

    /// <summary>Data with one subset per wavelength.</summary>
    [Serializable]
    public abstract class ChromaticFieldsSetBase
    {
        protected ChromaticFieldsSetBase(DataArrayBase data, List<double> wavelengths, ChromaticFieldsSetType type)
        {
            if (data.DimensionalityOfData != wavelengths.Count)
                throw new ArgumentException("The number of subsets must equal the number of wavelengths.");
            StoredDataSets = data;
            Wavelengths = new List<double>(wavelengths);
            Type = type;
        }

        /// <summary>The data, subset i belonging to wavelength i.</summary>
        public DataArrayBase StoredDataSets { get; }

        public List<double> Wavelengths { get; }

        public ChromaticFieldsSetType Type { get; }

        /// <summary>A data array with one subset: the sum of all subsets.</summary>
        public DataArrayBase GetSumOfAllSubsets()
        {
            DataArrayBase sum = (DataArrayBase)StoredDataSets.Clone();
            Func<long, ComplexField> subset = i => sum is DataArray2D d2 ? d2.Data[i] : (ComplexField)((DataArray1D)sum).Data[i];
            ComplexField first = subset(0);
            for (int s = 1; s < sum.DimensionalityOfData; s++)
            {
                ComplexField f = subset(s);
                for (int i = 0; i < first._v.Length; i++) first._v[i] += f._v[i];
            }
            string comment = "Sum of " + sum.DimensionalityOfData + " wavelengths";
            if (sum is DataArray2D a2)
                return new DataArray2D(new ComplexFieldArray(first), new[] { a2.MeasuredQuantitiesOfDataEntries[0].PhysicalProperty }, new[] { comment },
                    a2.SamplingDistance_X, a2.CoordinateOfFirstDataPoint_X, a2.PhysicalPropertyOf_X_Coordinates, a2.CommentOfCoordinates_X,
                    a2.SamplingDistance_Y, a2.CoordinateOfFirstDataPoint_Y, a2.PhysicalPropertyOf_Y_Coordinates, a2.CommentOfCoordinates_Y);
            DataArray1D a1 = (DataArray1D)sum;
            return new DataArray1D(new ComplexField1DArray(first), new[] { a1.MeasuredQuantitiesOfDataEntries[0].PhysicalProperty }, new[] { comment },
                a1.SamplingDistance, a1.CoordinateOfFirstDataPoint, a1.PhysicalPropertyOfCoordinates, a1.CommentOfCoordinates, null, a1.InterpolationMethodForEquidistantSampling);
        }
    }

    /// <summary>2D data per wavelength.</summary>
    [Serializable]
    public class ChromaticFieldsSet : ChromaticFieldsSetBase
    {
        public ChromaticFieldsSet(DataArray2D data, List<double> wavelengths, ChromaticFieldsSetType type) : base(data, wavelengths, type) { }

        public DataArray2D Stored2DDataSets { get { return (DataArray2D)StoredDataSets; } }
    }

    /// <summary>1D data per wavelength.</summary>
    [Serializable]
    public class ChromaticFieldsSet_1D : ChromaticFieldsSetBase
    {
        public ChromaticFieldsSet_1D(DataArray1D data, List<double> wavelengths, ChromaticFieldsSetType type) : base(data, wavelengths, type) { }
    }
}
