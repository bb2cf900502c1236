using System.Collections.Generic;

namespace VelnoLin.Tools.Xml
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The only element of <paramref name="source"/>; <paramref name="defaultValue"/> when it holds
        /// none or more than one (never throws, unlike SingleOrDefault).
        /// </summary>
        public static T SaveSingleOrGivenDefault<T>(this IEnumerable<T> source, T defaultValue)
        {
            if (source == null)
                return defaultValue;
            using (var enumerator = source.GetEnumerator())
            {
                if (!enumerator.MoveNext())
                    return defaultValue;
                var first = enumerator.Current;
                return enumerator.MoveNext() ? defaultValue : first;
            }
        }
    }
}
