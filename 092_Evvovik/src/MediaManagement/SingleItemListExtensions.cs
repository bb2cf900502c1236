using System.Collections.Generic;

namespace Evvovik.MediaManagement
{
    /// <summary>
    /// Wraps one item into a list holding just that item.
    /// </summary>
    internal static class SingleItemListExtensions
    {
        public static List<T> AsList<T>(this T item)
        {
            return new List<T> { item };
        }
    }
}
