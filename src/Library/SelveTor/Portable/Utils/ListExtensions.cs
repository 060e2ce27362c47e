using System.Collections.Generic;

namespace Library.SelveTor.Portable.Utils
{
    public static class ListExtensions
    {
        /// <summary>
        /// A deep copy, so changing the copy's items leaves the original list as it was.
        /// </summary>
        public static List<T> CloneList<T>(this List<T> list)
        {
            return list == null ? null : JsonHelper.Deserialize<List<T>>(JsonHelper.Serialize(list));
        }
    }
}
