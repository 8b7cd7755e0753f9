// Stand-in for the host API's small helpers on arrays and number formatting
// (VirtualLabAPI.Core.BasicFunctions): copying arrays of structs, membership in a list of values, the culture
// numbers are written in.
using System;
using System.Globalization;

namespace VirtualLabAPI.Core.BasicFunctions
{
    /// <summary>Helpers on arrays.</summary>
    public static class ArraySupport
    {
        /// <summary>A copy of an array of structs (element by element, any rank).</summary>
        public static Array CloneArrayOfStructs(this Array array)
        {
            return (Array)array.Clone();
        }

        /// <summary>True if the value equals one of the given values.</summary>
        public static bool IsAnyOf<T>(this T value, params T[] values)
        {
            return Array.IndexOf(values, value) >= 0;
        }
    }

    /// <summary>Culture used when numbers are turned into text.</summary>
    public static class ToStringSupport
    {
        /// <summary>Invariant culture: '.' as decimal and ',' as group separator.</summary>
        public static CultureInfo DefaultCulture { get { return CultureInfo.InvariantCulture; } }
    }
}
