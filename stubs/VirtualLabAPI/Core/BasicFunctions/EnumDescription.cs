// Stand-in for the host API's enum descriptions (VirtualLabAPI.Core.BasicFunctions.EnumDescription): an attribute
// giving an enum member its display text, and the lookup of that text.
using System;
using System.ComponentModel;
using System.Linq;

namespace VirtualLabAPI.Core.BasicFunctions
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumDescription : Attribute
    {
        public EnumDescription(string text) { Text = text; }

        public string Text { get; }

        /// <summary>
        /// The text of the member's EnumDescription (or Description) attribute; for a combination of flags without
        /// one, the texts of its members joined by ", "; else the member's name.
        /// </summary>
        public static string GetDescription(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            if (field != null)
            {
                if (GetCustomAttribute(field, typeof(EnumDescription)) is EnumDescription e) return e.Text;
                if (GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute d) return d.Description;
                return value.ToString();
            }
            string[] parts = value.ToString().Split(new[] { ", " }, StringSplitOptions.None);
            if (parts.Length < 2) return value.ToString();
            return string.Join(", ", parts.Select(p => GetDescription((Enum)Enum.Parse(value.GetType(), p))));
        }
    }
}
