using System;


namespace System.Runtime.CompilerServices
{
    // This attribute is needed to avoid Error:
    // The type 'NullableContextAttribute' exists in both 'mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089' and 'netstandard, Version=2.1.0.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51'
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Delegate |
        AttributeTargets.Interface |
        AttributeTargets.Method |
        AttributeTargets.Struct,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// This is the default nullability flag for the annotated scope.
        /// </summary>
        public readonly byte Flag;
        public NullableContextAttribute(byte flag)
        {
            // The flag is stored unchanged; the compiler supplies the value.
            Flag = flag;
        }
    }
}
