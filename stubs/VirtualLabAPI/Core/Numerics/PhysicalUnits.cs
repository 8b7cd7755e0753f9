// Stands in for the host API's unit formatting (VirtualLabAPI.Core.Numerics.PhysicalUnits, ComplexToStringConversionFormat).
using System;
using System.Globalization;
using VirtualLabAPI.Core.Common;

namespace VirtualLabAPI.Core.Numerics
{
    /// <summary>How a complex number is written.</summary>
    public enum ComplexToStringConversionFormat
    {
        /// <summary>Real and imaginary part.</summary>
        Cartesian,
        /// <summary>Magnitude and phase angle in degrees.</summary>
        DecimalMagnitudeAndAngle,
    }

    /// <summary>Formats numbers with the SI-prefixed unit of their physical property.</summary>
    public static class PhysicalUnits
    {
        static readonly string[] _prefixes = { "y", "z", "a", "f", "p", "n", "µ", "m", "", "k", "M", "G", "T", "P", "E", "Z", "Y" };
        static readonly CultureInfo _culture = CultureInfo.InvariantCulture;

        /// <summary>The base unit of a property, whether SI prefixes apply, and the factor from the stored value to the shown one.</summary>
        static string unitOf(PhysicalProperty property, out bool prefixed, out double factor)
        {
            prefixed = true;
            factor = 1;
            switch (property)
            {
                case PhysicalProperty.Length:
                case PhysicalProperty.Distance: return "m";
                case PhysicalProperty.ElectricFieldStrength: return "V/m";
                case PhysicalProperty.OpticalPower: return "W";
                case PhysicalProperty.PowerDensitySquaredHalf: return "W/m²";
                case PhysicalProperty.SpectrumDensity: return "W/m";
                case PhysicalProperty.Angle: prefixed = false; factor = 180 / Math.PI; return "°";
                case PhysicalProperty.Efficiency:
                case PhysicalProperty.DiffractionEfficiency:
                case PhysicalProperty.RelativeQuantity: prefixed = false; factor = 100; return "%";
                case PhysicalProperty.Wavenumber: prefixed = false; return "1/m";
                default: prefixed = false; return "";
            }
        }

        /// <summary>A number rounded to the given significant digits, without trailing zeros.</summary>
        static string formatNumber(double value, int digits)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                return value.ToString(_culture);
            if (value == 0)
                return "0";
            digits = Math.Max(1, Math.Min(digits, 15));
            int exponent = (int)Math.Floor(Math.Log10(Math.Abs(value)));
            if (exponent < -6 || exponent >= digits + 3)
                return value.ToString("G" + digits, _culture).Replace("E+", "E");
            double rounded = Math.Round(value, Math.Max(0, Math.Min(15, digits - 1 - exponent)));
            if (digits - 1 - exponent < 0)
            {
                double scale = Math.Pow(10, exponent - digits + 1);
                rounded = Math.Round(value / scale) * scale;
            }
            return rounded.ToString("0.###############", _culture);
        }

        /// <summary>Splits a value into a mantissa in [1, 1000) (after rounding to the digits) and its SI prefix.</summary>
        static double withPrefix(double value, int digits, out string prefix)
        {
            prefix = "";
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
                return value;
            int index = (int)Math.Floor(Math.Log10(Math.Abs(value)) / 3);
            index = Math.Max(-8, Math.Min(8, index));
            double mantissa = value / Math.Pow(1000, index);
            // rounding may carry the mantissa to 1000 (e.g. 999.96 at 4 digits)
            double rounded = double.Parse(formatNumber(mantissa, digits), _culture);
            if (Math.Abs(rounded) >= 1000 && index < 8)
            {
                index++;
                mantissa = value / Math.Pow(1000, index);
            }
            prefix = _prefixes[index + 8];
            return mantissa;
        }

        /// <summary>The value at the given significant digits with the SI-prefixed unit of the property, e.g. 5.32e-7 as Length gives "532 nm".</summary>
        public static string FormatPhysicalUnit(double value, PhysicalProperty physicalProperty = PhysicalProperty.None, int numberOfDigits = int.MaxValue)
        {
            if (numberOfDigits == int.MaxValue)
                numberOfDigits = Globals.DefaultDigitPrecision;
            string unit = unitOf(physicalProperty, out bool prefixed, out double factor);
            string prefix = "";
            double shown = value * factor;
            if (prefixed)
                shown = withPrefix(shown, numberOfDigits, out prefix);
            string text = formatNumber(shown, numberOfDigits);
            return unit.Length == 0 ? text : text + (unit == "°" || unit == "%" ? "" : " ") + prefix + unit;
        }

        /// <summary>A complex value as "(re + im i) unit" or as "magnitude unit ∠ angle°".</summary>
        public static string FormatComplexPhysicalUnit(Complex value, PhysicalProperty physicalProperty = PhysicalProperty.None, int numberOfDigits = int.MaxValue,
            ComplexToStringConversionFormat conversionFormat = ComplexToStringConversionFormat.Cartesian, bool useSIPrefix = true)
        {
            if (numberOfDigits == int.MaxValue)
                numberOfDigits = Globals.DefaultDigitPrecision;
            if (conversionFormat == ComplexToStringConversionFormat.DecimalMagnitudeAndAngle)
                return FormatPhysicalUnit(value.Abs(), physicalProperty, numberOfDigits) + " ∠ " + FormatPhysicalUnit(value.Arg(), PhysicalProperty.Angle, numberOfDigits);

            string unit = unitOf(physicalProperty, out bool prefixed, out double factor);
            double re = value.Re * factor, im = value.Im * factor;
            string prefix = "";
            if (prefixed && useSIPrefix)
            {
                double largest = Math.Max(Math.Abs(re), Math.Abs(im));
                double scale = largest == 0 ? 1 : withPrefix(largest, numberOfDigits, out prefix) / largest;
                re *= scale;
                im *= scale;
            }
            string text = formatNumber(re, numberOfDigits) + (im < 0 ? " - " : " + ") + formatNumber(Math.Abs(im), numberOfDigits) + "i";
            return unit.Length == 0 ? text : "(" + text + ") " + prefix + unit;
        }

        /// <summary>"(x; y)" with both components formatted.</summary>
        public static string FormatVectorDOfPhysicalUnits(VectorD vector, PhysicalProperty physicalProperty = PhysicalProperty.None, int numberOfDigits = int.MaxValue)
        {
            return "(" + FormatPhysicalUnit(vector.X, physicalProperty, numberOfDigits) + "; " + FormatPhysicalUnit(vector.Y, physicalProperty, numberOfDigits) + ")";
        }

        /// <summary>"(x; y; z)" with all components formatted.</summary>
        public static string FormatVector3DOfPhysicalUnits(Vector3D vector, PhysicalProperty physicalProperty = PhysicalProperty.None, int numberOfDigits = int.MaxValue)
        {
            return "(" + FormatPhysicalUnit(vector.X, physicalProperty, numberOfDigits) + "; " + FormatPhysicalUnit(vector.Y, physicalProperty, numberOfDigits)
                + "; " + FormatPhysicalUnit(vector.Z, physicalProperty, numberOfDigits) + ")";
        }

        /// <summary>"(x; y)" with both complex components formatted.</summary>
        public static string FormatVectorCOfPhysicalUnits(VectorC vector, PhysicalProperty physicalProperty = PhysicalProperty.None,
            ComplexToStringConversionFormat conversionFormat = ComplexToStringConversionFormat.Cartesian, int numberOfDigits = int.MaxValue)
        {
            return "(" + FormatComplexPhysicalUnit(vector.X, physicalProperty, numberOfDigits, conversionFormat) + "; "
                + FormatComplexPhysicalUnit(vector.Y, physicalProperty, numberOfDigits, conversionFormat) + ")";
        }

        /// <summary>The smallest value an input of the property accepts (lengths: 1 fm).</summary>
        public static double GetMinimumValue(PhysicalProperty physicalProperty)
        {
            switch (physicalProperty)
            {
                case PhysicalProperty.Length:
                case PhysicalProperty.Distance: return 1e-15;
                default: return double.MinValue;
            }
        }
    }
}
