// Stand-in for the host program's list helper (VirtualLabAPI.Core.BasicFunctions): joins the items
// of a list into one readable text.
using System.Collections.Generic;
using System.Linq;

namespace VirtualLabAPI.Core.BasicFunctions
{
    public static class ListSupport
    {
        /// <summary>
        /// Joins the items as "a, b and c" (<paramref name="andOr"/> names the last joiner), each in
        /// quotes if <paramref name="quoted"/>, or one item per line if <paramref name="onePerLine"/>.
        /// </summary>
        public static string ListToString<T>(this IEnumerable<T> list, string andOr = "and", bool quoted = false, bool onePerLine = false)
        {
            List<string> items = list.Select(x => quoted ? "\"" + x + "\"" : "" + x).ToList();
            if (onePerLine)
                return string.Join("\r\n", items);
            if (items.Count < 2)
                return string.Join("", items);
            return string.Join(", ", items.Take(items.Count - 1)) + " " + andOr + " " + items[items.Count - 1];
        }
    }
}
