// Stands in for the host API's physical quantities: PhysicalProperty, PhysicalValueBase, PhysicalValue, PhysicalValueComplex.
using System;

namespace VirtualLabAPI.Core.Numerics
{
    /// <summary>The physical property (and so the unit) of a value.</summary>
    public enum PhysicalProperty
    {
        None,
        NoUnit,
        Undefined,
        UnknownUnit,
        Other,
        Number,
        Length,
        Distance,
        Angle,
        Efficiency,
        DiffractionEfficiency,
        RelativeQuantity,
        ElectricFieldStrength,
        OpticalPower,
        PowerDensitySquaredHalf,
        SpectrumDensity,
        Wavenumber,
    }

    [Serializable]
    public abstract class PhysicalValueBase : ICloneable
    {
        public PhysicalProperty PhysicalProperty { get; set; }
        public string Comment { get; set; }
        public abstract object Clone();
    }

    [Serializable]
    public class PhysicalValue : PhysicalValueBase
    {
        public double Value { get; set; }

        public PhysicalValue(double value, PhysicalProperty property = PhysicalProperty.None, string comment = "")
        {
            Value = value;
            PhysicalProperty = property;
            Comment = comment;
        }

        public override object Clone() => new PhysicalValue(Value, PhysicalProperty, Comment);
        public override bool Equals(object obj) => obj is PhysicalValue o && o.Value.Equals(Value) && o.PhysicalProperty == PhysicalProperty && o.Comment == Comment;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => PhysicalUnits.FormatPhysicalUnit(Value, PhysicalProperty);
    }

    [Serializable]
    public class PhysicalValueComplex : PhysicalValueBase
    {
        public Complex Value { get; set; }

        public PhysicalValueComplex(Complex value, PhysicalProperty property = PhysicalProperty.None, string comment = "")
        {
            Value = value;
            PhysicalProperty = property;
            Comment = comment;
        }

        public override object Clone() => new PhysicalValueComplex(Value, PhysicalProperty, Comment);
        public override string ToString() => PhysicalUnits.FormatComplexPhysicalUnit(Value, PhysicalProperty);
    }
}
