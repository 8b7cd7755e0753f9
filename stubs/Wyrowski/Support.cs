// Stand-in for the host program's infrastructure library (Wyrowski.Infrastructure.Support): string helpers.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Wyrowski.Infrastructure.Support
{
    public static class StringSupport
    {
        /// <summary>The words of the text, a text in double quotes being one group; the words keep their case.</summary>
        public static List<string> SplitIntoWordGroups(this string text)
        {
            var groups = new List<string>();
            foreach (Match m in Regex.Matches(text ?? "", "\"([^\"]*)\"|(\\S+)"))
                groups.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
            return groups;
        }
    }
}
