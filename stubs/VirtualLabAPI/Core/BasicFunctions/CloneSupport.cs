// Stand-in for the host API's cloning helper (VirtualLabAPI.Core.BasicFunctions.CloneSupport).
using System;
using System.Collections.Generic;

namespace VirtualLabAPI.Core.BasicFunctions
{
    public static class CloneSupport
    {
        /// <summary>A new list with a clone of each item (items that cannot clone themselves are shared); null stays null.</summary>
        public static List<T> Clone<T>(List<T> list)
        {
            if (list == null)
                return null;
            return list.ConvertAll(item => item is ICloneable cloneable ? (T)cloneable.Clone() : item);
        }
    }
}
