// Stand-in for the host API's field enumerations (field quantities, complex parts, precision,
// interpolation methods, physical meaning of data) and their small helpers.
using System;
using System.ComponentModel;

namespace VirtualLabAPI.Core.Numerics
{
    /// <summary>Quantity of a complex field that is evaluated or displayed.</summary>
    public enum FieldQuantity
    {
        [Description("Amplitude")] Amplitude,
        [Description("Phase")] Phase_rad,
        [Description("Complex")] Complex,
        [Description("Intensity")] Intensity,
        /// <summary>|E|² counted twice (Ex and Ey summed by the caller); per sample it is |E|².</summary>
        [Description("Intensity")] IntensityFactor2,
        [Description("Squared Absolute Electric Field")] SquaredAbsoluteElectricField,
    }

    /// <summary>Part of a complex number.</summary>
    public enum ComplexPart { Complex, RealPart, ImaginaryPart, Magnitude, Phase, Intensity }

    /// <summary>Numerical precision of stored samples.</summary>
    public enum PrecisionMode { Unspecified, SinglePrecision, Double }

    /// <summary>Interpolation of equidistant data.</summary>
    public enum InterpolationMethod { NearestNeighbor, Linear, Cubic, Bicubic, CubicSpline, FourierFFT }

    /// <summary>Interpolation of nonequidistant data.</summary>
    public enum InterpolationMethodForNonequidistantData { Newton, QuadraticPolynomial }

    /// <summary>What the values of a data array mean physically.</summary>
    public enum PhysicalMeaningType { Undefined, RelativeIntensity }

    /// <summary>Physical meaning of a data array.</summary>
    [Serializable]
    public class PhysicalMeaning
    {
        public PhysicalMeaningType Type { get; }
        public PhysicalMeaning(PhysicalMeaningType type) { Type = type; }
    }

    /// <summary>Physical property of a measured quantity (of data entries or coordinates).</summary>
    [Serializable]
    public class MeasuredQuantity
    {
        public PhysicalProperty PhysicalProperty { get; }
        public MeasuredQuantity(PhysicalProperty property) { PhysicalProperty = property; }
    }

    /// <summary>Helpers on field quantities.</summary>
    public static class FieldQuantityExtensions
    {
        /// <summary>The complex part that the quantity is evaluated from.</summary>
        public static ComplexPart ToComplexPart(this FieldQuantity quantity)
        {
            switch (quantity)
            {
                case FieldQuantity.Amplitude: return ComplexPart.Magnitude;
                case FieldQuantity.Phase_rad: return ComplexPart.Phase;
                case FieldQuantity.Complex: return ComplexPart.Complex;
                default: return ComplexPart.Intensity;
            }
        }

        /// <summary>The value of a complex number for the quantity (for Complex: its real part).</summary>
        public static double EvaluateFielQuantity(this Complex value, FieldQuantity quantity)
        {
            return value.EvaluateComplexPart(quantity.ToComplexPart()).Re;
        }

        /// <summary>The part of a complex number, as a complex number (real-valued except for Complex).</summary>
        internal static Complex EvaluateComplexPart(this Complex value, ComplexPart part)
        {
            switch (part)
            {
                case ComplexPart.RealPart: return new Complex(value.Re, 0);
                case ComplexPart.ImaginaryPart: return new Complex(value.Im, 0);
                case ComplexPart.Magnitude: return new Complex(Math.Sqrt(value.Re * value.Re + value.Im * value.Im), 0);
                case ComplexPart.Phase: return new Complex(Math.Atan2(value.Im, value.Re), 0);
                case ComplexPart.Intensity: return new Complex(value.Re * value.Re + value.Im * value.Im, 0);
                default: return value;
            }
        }
    }
}
