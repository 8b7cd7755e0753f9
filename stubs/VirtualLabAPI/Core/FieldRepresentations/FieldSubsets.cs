// Stand-in for the host API's field components (VirtualLabAPI.Core.FieldRepresentations.FieldSubsets):
// one vectorial component held as a data array over an area, a line or (as a spectrum) a point.
using System;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.Core.FieldRepresentations.FieldSubsets
{
    /// <summary>A field component over an area.</summary>
    [Serializable]
    public class FieldComponent
    {
        public FieldComponent(DataArray2D fieldData, VectorialComponent component)
        {
            FieldData = fieldData;
        }

        public DataArray2D FieldData { get; }
    }

    /// <summary>A field component along a line.</summary>
    [Serializable]
    public class FieldComponentAtLine
    {
        public FieldComponentAtLine(DataArray1D fieldDataAtLine, VectorialComponent component)
        {
            FieldDataAtLine = fieldDataAtLine;
        }

        public DataArray1D FieldDataAtLine { get; }
    }

    /// <summary>A field component at a point, over a spectral coordinate.</summary>
    [Serializable]
    public class FieldComponentAtPoint
    {
        public FieldComponentAtPoint(DataArray1D fieldDataAtPoint, VectorialComponent component)
        {
            FieldDataAtPoint = fieldDataAtPoint;
            Component = component;
        }

        public DataArray1D FieldDataAtPoint { get; }

        public VectorialComponent Component { get; }
    }

    /// <summary>The spectrum of a pulse at a point, with its reference angular frequency (rad/s).</summary>
    [Serializable]
    public class PulseComponentAtPoint : FieldComponentAtPoint
    {
        public PulseComponentAtPoint(DataArray1D spectrum, double referenceAngularFrequency, double time, VectorialComponent component)
            : base(spectrum, component)
        {
            ReferenceAngularFrequency = referenceAngularFrequency;
            Time = time;
        }

        public double ReferenceAngularFrequency { get; }

        public double Time { get; }
    }
}
