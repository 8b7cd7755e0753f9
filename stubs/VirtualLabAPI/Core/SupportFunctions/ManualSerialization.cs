// Stand-in for the host API's base of documents that serialize themselves (VirtualLabAPI.Core.SupportFunctions.ManualSerialization):
// every instance field of the type and its bases, except [NonSerialized] ones, is written and read back by name.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace VirtualLabAPI.Core.SupportFunctions
{
    /// <summary>Base of types whose fields are serialized one by one through ISerializable.</summary>
    [Serializable]
    public abstract class ManualSerialization : ISerializable
    {
        protected ManualSerialization() { }

        /// <summary>Restores the fields written by <see cref="GetObjectData"/>.</summary>
        protected ManualSerialization(SerializationInfo info, StreamingContext context)
        {
            foreach (FieldInfo field in serializedFields(GetType()))
                field.SetValue(this, info.GetValue(keyOf(field), field.FieldType));
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            foreach (FieldInfo field in serializedFields(GetType()))
                info.AddValue(keyOf(field), field.GetValue(this), field.FieldType);
        }

        static string keyOf(FieldInfo field)
        {
            return field.DeclaringType.Name + "." + field.Name;
        }

        static IEnumerable<FieldInfo> serializedFields(Type type)
        {
            for (; type != null && type != typeof(object); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsNotSerialized)
                        yield return field;
        }
    }
}
