using System;

namespace System.Runtime.CompilerServices
{
    // This attribute is needed to avoid Error:
    // The type 'RefSafetyRulesAttribute' exists in both 'mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089' and 'netstandard, Version=2.1.0.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51'
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// This is the version of the ref safety rules that the module was compiled with.
        /// </summary>
        public readonly int Version;
        public RefSafetyRulesAttribute(int version)
        {
            // The version is stored unchanged for tools that read the module.
            this.Version = version;
        }
    }
}
