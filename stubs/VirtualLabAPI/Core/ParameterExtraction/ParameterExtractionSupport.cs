// Stand-in for the host program's parameter extraction (VirtualLabAPI.Core.ParameterExtraction): the parameters of
// an optical setup are the public, settable double properties of its elements, named
// "<element title> | <property>"; they are read and written by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.Core.ParameterExtraction
{
    /// <summary>What identifies a parameter.</summary>
    [Serializable]
    public class VaryParameterInfo
    {
        public string Name { get; set; }
        /// <summary>Name with the element index.</summary>
        public string FullName { get; set; }
        public PhysicalProperty PhysicalProperty { get; set; }
        public int ElementIndex { get; set; }
        public string PropertyName { get; set; }
    }

    /// <summary>A parameter of an optical setup and its current value.</summary>
    [Serializable]
    public class VaryParameterData : ParameterData_Base
    {
        public VaryParameterInfo ParameterInfo { get; set; }
        public double CurrentValue { get; set; }
        /// <summary>True if the parameter is varied (from MinValue to MaxValue in Steps values).</summary>
        public bool Vary { get; set; }
        public int Steps { get; set; } = 21;
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
    }

    public static partial class ParameterExtractionSupport
    {
        /// <summary>All parameters of the elements of the setup, with their current values.</summary>
        public static IEnumerable<VaryParameterData> GetVaryParameterDataFromLightPath(Lightpath lightPath)
        {
            for (int i = 0; i < lightPath.NumberOfElements; i++)
            {
                LightPathElement element = lightPath[i];
                foreach (PropertyInfo p in parameterProperties(element))
                    yield return new VaryParameterData
                    {
                        CurrentValue = (double)p.GetValue(element),
                        ParameterInfo = new VaryParameterInfo
                        {
                            Name = element.DisplayTitleExtended + " | " + p.Name,
                            FullName = "#" + i + " " + element.DisplayTitleExtended + " | " + p.Name,
                            PhysicalProperty = physicalPropertyOf(p.Name),
                            ElementIndex = i,
                            PropertyName = p.Name
                        }
                    };
            }
        }

        /// <summary>Writes values[i] into the parameter parameters[i] of the setup.</summary>
        public static void SetParametersToLightPath(ref Lightpath lightPath, List<PhysicalValue> values, List<VaryParameterData> parameters)
        {
            if (values.Count != parameters.Count)
                throw new ArgumentException("Each parameter needs one value.");
            for (int i = 0; i < values.Count; i++)
            {
                LightPathElement element = lightPath[parameters[i].ParameterInfo.ElementIndex];
                element.GetType().GetProperty(parameters[i].ParameterInfo.PropertyName).SetValue(element, values[i].Value);
                parameters[i].CurrentValue = values[i].Value;
            }
        }

        static IEnumerable<PropertyInfo> parameterProperties(LightPathElement element)
        {
            return element.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.PropertyType == typeof(double) && p.CanRead && p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0);
        }

        static PhysicalProperty physicalPropertyOf(string name)
        {
            if (name.Contains("Angle")) return PhysicalProperty.Angle;
            foreach (string s in new[] { "Distance", "Thickness", "Period", "Height", "Wavelength", "Size", "Position", "Radius", "Width" })
                if (name.Contains(s)) return PhysicalProperty.Length;
            return PhysicalProperty.Number;
        }
    }
}
