using System;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.BasicFunctions;
using VirtualLabAPI.Core.Common;

namespace VirtualLab.Programming
{
    /// <summary>
    /// Functions to create strings containing values of different data types.
    /// </summary>
    public static class VL_Strings
    {
        #region Integer / Double / Complex / PhysicalValue

        /// <summary>
        /// Function gets a string representing an integer value.
        /// </summary>
        /// <param name="integer">Integer.</param>
        /// <param name="useGroupSeparator">Use group separator.</param>
        public static string ToString(int integer, bool useGroupSeparator = false)
        {
            // Only the grouped form passes a culture; the plain branch uses the current thread
            // culture, so separators and signs may differ between the two.
            if (useGroupSeparator == true)
            {
                // The "n0" format prints no decimals and inserts group separators, e.g. 1234567
                // becomes "1,234,567" under an invariant-style culture.
                return integer.ToString("n0", ToStringSupport.DefaultCulture);
            }
            else
            {
                return integer.ToString();
            }
        }

        /// <summary>
        /// Function gets a string representing the given double value.
        /// </summary>
        /// <param name="doubleValue">Value.</param>
        /// <param name="physicalProperty">Type of physical unit which is assumed for the given value
        /// (<see cref="PhysicalProperty"/>).</param>
        /// <param name="numberOfDigits">Number of digits.
        /// If set to <see cref="int.MaxValue"/> the default number of digits as it is currently
        /// defined in the preference settings of VirtualLab is used instead.</param>
        public static string ToString(double doubleValue, PhysicalProperty physicalProperty = PhysicalProperty.None,
            int numberOfDigits = int.MaxValue)
        {
            // int.MaxValue is a sentinel meaning "use the preference setting", so an explicit
            // request for that many digits cannot be expressed.
            if(numberOfDigits == int.MaxValue)
            {
                numberOfDigits = Globals.DefaultDigitPrecision;
            }

            // With PhysicalProperty.None no unit is attached, so the result is the bare number at
            // the requested precision.
            return PhysicalUnits.FormatPhysicalUnit(doubleValue, physicalProperty, numberOfDigits);
        }

        /// <summary>
        /// Function gets a string representing the given complex value.
        /// </summary>
        /// <param name="complexValue">Value.</param>
        /// <param name="physicalProperty">Type of physical unit which is assumed for the given value
        /// (<see cref="PhysicalProperty"/>).</param>
        /// <param name="numberOfDigits">Number of digits.
        /// If set to <see cref="int.MaxValue"/> the default number of digits as it is currently
        /// defined in the preference settings of VirtualLab is used instead.</param>
        /// <param name="conversionFormat">Format to be used for representing complex values as strings (<see cref="ComplexToStringConversionFormat"/>).</param>
        public static string ToString(Complex complexValue, PhysicalProperty physicalProperty = PhysicalProperty.None,
            int numberOfDigits = int.MaxValue,
            ComplexToStringConversionFormat conversionFormat = ComplexToStringConversionFormat.Cartesian)
        {
            if (numberOfDigits == int.MaxValue)
            {
                numberOfDigits = Globals.DefaultDigitPrecision;
            }

            // The trailing true is passed on unchanged; the conversion format decides whether real
            // and imaginary parts or magnitude and phase are written.
            return PhysicalUnits.FormatComplexPhysicalUnit(complexValue, physicalProperty,
                numberOfDigits, conversionFormat, true);
        }

        /// <summary>
        /// Function gets a string representing the given physical value.
        /// </summary>
        /// <param name="physicalValue">Physical value.</param>
        /// <param name="numberOfDigits">Number of digits.
        /// If set to <see cref="int.MaxValue"/> the default number of digits as it is currently
        /// defined in the preference settings of VirtualLab is used instead.</param>
        /// <param name="showPhysicalUnits">If set to <c>true</c> the physical units of the given physical value are
        /// shown (as defined by
        /// <see cref="PhysicalValueBase.PhysicalProperty"/>
        /// and
        /// <see cref="PhysicalValueBase.Comment"/>).</param>
        /// <param name="prependComment"> If set to <c>true</c> an additional comment which should be prepended to the
        /// physical value is assumed to be part of the comment which is stored within the physical value. </param>
        public static string ToString(PhysicalValue physicalValue, int numberOfDigits = int.MaxValue,
            bool showPhysicalUnits = true, bool prependComment = false)
        {
            if (numberOfDigits == int.MaxValue)
            {
                numberOfDigits = Globals.DefaultDigitPrecision;
            }

            // The property is read before the unit switch so that hiding units only changes the
            // formatting, not the stored value.
            PhysicalProperty physicalPropertyType = physicalValue.PhysicalProperty;

            if (!showPhysicalUnits)
            {
                // Replacing the property with None drops the unit text while keeping the numeric
                // formatting path identical.
                physicalPropertyType = PhysicalProperty.None;
            }

            string returnValue = PhysicalUnits.FormatPhysicalUnit(physicalValue.Value, physicalPropertyType,numberOfDigits);

            if (prependComment)
            {
                // The comment is prefixed even when it is empty or null, giving a leading " of "
                // in that case.
                returnValue = physicalValue.Comment + " of " + returnValue;
            }

            return returnValue;
        }

        /// <summary>
        /// Function gets a string representing the given complex valued physical value.
        /// </summary>
        /// <param name="physicalValue">Physical value.</param>
        /// <param name="numberOfDigits">Number of digits.
        /// If set to <see cref="int.MaxValue"/> the default number of digits as it is currently
        /// defined in the preference settings of VirtualLab is used instead.</param>
        /// <param name="showPhysicalUnits">If set to <c>true</c> the physical units of the given physical value are
        /// shown (as defined by
        /// <see cref="PhysicalValueBase.PhysicalProperty"/>
        /// and
        /// <see cref="PhysicalValueBase.Comment"/>).</param>
        /// <param name="prependComment"> If set to <c>true</c> an additional comment which should be prepended to the
        /// physical value is assumed to be part of the comment which is stored within the physical value. </param>
        /// <param name="conversionFormat">Format to be used for representing the complex value as a string
        /// (<see cref="ComplexToStringConversionFormat"/>).</param>
        public static string ToString(PhysicalValueComplex physicalValue, int numberOfDigits = int.MaxValue,
            bool showPhysicalUnits = true, bool prependComment = false,
            ComplexToStringConversionFormat conversionFormat = ComplexToStringConversionFormat.Cartesian)
        {
            if (numberOfDigits == int.MaxValue)
            {
                numberOfDigits = Globals.DefaultDigitPrecision;
            }

            // Same unit handling as the real-valued overload; keep both in step when changing
            // either.
            PhysicalProperty physicalPropertyType = physicalValue.PhysicalProperty;

            if (!showPhysicalUnits)
            {
                physicalPropertyType = PhysicalProperty.None;
            }

            string returnValue = PhysicalUnits.FormatComplexPhysicalUnit(physicalValue.Value, physicalPropertyType,
                numberOfDigits, conversionFormat, true);

            if (prependComment)
            {
                // Prefix is added after formatting, so the digit count applies only to the value,
                // not to the comment.
                returnValue = physicalValue.Comment + " of " + returnValue;
            }

            return returnValue;
        }

        #endregion
    }
}
