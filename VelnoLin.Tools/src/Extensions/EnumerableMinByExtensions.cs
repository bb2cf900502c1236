using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// The element with the smallest key of a sequence.
    /// </summary>
    public static class EnumerableMinByExtensions
    {
        /// <summary>
        /// The first element whose key is the smallest; throws for an empty sequence.
        /// </summary>
        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (selector == null)
                throw new ArgumentNullException(nameof(selector));

            var comparer = System.Collections.Generic.Comparer<TKey>.Default;
            using (var enumerator = source.GetEnumerator())
            {
                if (!enumerator.MoveNext())
                    throw new InvalidOperationException("The sequence contains no elements.");

                var min = enumerator.Current;
                var minKey = selector(min);
                while (enumerator.MoveNext())
                {
                    var key = selector(enumerator.Current);
                    if (comparer.Compare(key, minKey) < 0)
                    {
                        min = enumerator.Current;
                        minKey = key;
                    }
                }

                return min;
            }
        }
    }
}
