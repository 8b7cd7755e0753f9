using System;


namespace System.Runtime.CompilerServices
{
    // This attribute is needed to avoid Error:
    // The type 'NullableAttribute' exists in both 'mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089' and 'netstandard, Version=2.1.0.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51'
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Property |
        AttributeTargets.Field |
        AttributeTargets.Event |
        AttributeTargets.Parameter |
        AttributeTargets.ReturnValue |
        AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// These are nullability flags supplied by the compiler.
        /// </summary>
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte flag)
        {
            // A single flag is wrapped in a one-element array, so readers always see an array.
            NullableFlags = new byte[1] { flag };
        }

        public NullableAttribute(byte[] flags)
        {
            // The array is stored as given, so later changes by the caller are visible here.
            NullableFlags = flags;
        }
    }
}
