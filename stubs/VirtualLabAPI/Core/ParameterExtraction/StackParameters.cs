// Stand-in for the host program's parameter extraction of grating stacks (VirtualLabAPI.Core.ParameterExtraction):
// the parameters of an optical stack are the settable double properties of its interfaces (and their distances),
// named "<prefix> | Interface #k | <property>"; they are listed, carried over and set by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VirtualLabAPI.Core.GeometryDescription;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.Core.ParameterExtraction
{
    /// <summary>Base of parameter descriptions.</summary>
    [Serializable]
    public abstract class ParameterData_Base : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    public static partial class ParameterExtractionSupport
    {
        /// <summary>
        /// The parameters of the stack, named after <paramref name="prefix"/>; each starts unvaried over 0.5 to 1.5 times its
        /// value in 21 steps, unless <paramref name="storedSettings"/> holds settings of the same name.
        /// </summary>
        public static List<ParameterData_Base> ConvertToListOfVaryParameterDataBase(OpticalStack stack, string prefix, List<VaryParameterData> storedSettings)
        {
            List<ParameterData_Base> result = new List<ParameterData_Base>();
            for (int i = 0; i < stack.Interfaces.Count; i++)
            {
                foreach (KeyValuePair<string, double> parameter in stackParameters(stack.Interfaces[i]))
                {
                    string name = "Interface #" + (i + 1) + " | " + parameter.Key;
                    VaryParameterData data = new VaryParameterData
                    {
                        CurrentValue = parameter.Value, MinValue = 0.5 * parameter.Value, MaxValue = 1.5 * parameter.Value,
                        ParameterInfo = new VaryParameterInfo { Name = name, FullName = prefix + " | " + name, PhysicalProperty = physicalPropertyOf(parameter.Key), ElementIndex = i, PropertyName = parameter.Key }
                    };
                    VaryParameterData stored = storedSettings?.FirstOrDefault(s => s.ParameterInfo.Name == name);
                    if (stored != null)
                    {
                        data.Vary = stored.Vary; data.Steps = stored.Steps; data.MinValue = stored.MinValue; data.MaxValue = stored.MaxValue;
                    }
                    result.Add(data);
                }
            }
            return result;
        }

        /// <summary>Copies the variation settings (vary flag, steps, range) of parameters with equal names from the old list into the new one.</summary>
        public static void CopyMatchingDataToNewParameterList(ref List<VaryParameterData> newList, List<VaryParameterData> oldList)
        {
            if (newList == null || oldList == null)
                return;
            foreach (VaryParameterData item in newList)
            {
                VaryParameterData old = oldList.FirstOrDefault(o => o.ParameterInfo.Name == item.ParameterInfo.Name);
                if (old != null)
                {
                    item.Vary = old.Vary; item.Steps = old.Steps; item.MinValue = old.MinValue; item.MaxValue = old.MaxValue;
                }
            }
        }

        /// <summary>The distance and the settable double properties of the interface of a stack entry.</summary>
        internal static IEnumerable<KeyValuePair<string, double>> stackParameters(InterfaceMedium entry)
        {
            yield return new KeyValuePair<string, double>("Distance", entry.Distance);
            if (entry.Interface == null)
                yield break;
            foreach (PropertyInfo p in entry.Interface.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.PropertyType == typeof(double) && p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0))
                yield return new KeyValuePair<string, double>(p.Name, (double)p.GetValue(entry.Interface));
        }
    }

    /// <summary>Sets parameters of objects addressed by their full names.</summary>
    public static class DynamicExtractionOfParameters
    {
        /// <summary>Sets the stack parameter "… | Interface #k | Property" to the value.</summary>
        public static void SetParameter(OpticalStack stack, string fullName, double value)
        {
            string[] parts = fullName.Split('|').Select(p => p.Trim()).ToArray();
            int k = Array.FindLastIndex(parts, p => p.StartsWith("Interface #"));
            if (k < 0 || k == parts.Length - 1 || !int.TryParse(parts[k].Substring("Interface #".Length), out int number) || number < 1 || number > stack.Interfaces.Count)
                throw new ArgumentException("The stack has no parameter \"" + fullName + "\".");
            InterfaceMedium entry = stack.Interfaces[number - 1];
            if (parts[k + 1] == "Distance")
            {
                entry.Distance = value;
                return;
            }
            PropertyInfo property = entry.Interface?.GetType().GetProperty(parts[k + 1]);
            if (property == null || property.PropertyType != typeof(double))
                throw new ArgumentException("The stack has no parameter \"" + fullName + "\".");
            property.SetValue(entry.Interface, value);
        }
    }
}
