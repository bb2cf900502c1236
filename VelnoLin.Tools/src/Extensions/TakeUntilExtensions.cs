using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Taking the leading part of a sequence up to a given element.
    /// </summary>
    public static class TakeUntilExtensions
    {
        /// <summary>
        /// The elements of <paramref name="source"/> up to and including the first one that
        /// fulfils <paramref name="predicate"/>; all elements when none does.
        /// </summary>
        public static IEnumerable<T> TakeUntil<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (predicate == null) throw new ArgumentNullException(nameof(predicate));

            return TakeUntilIterator(source, predicate);
        }

        private static IEnumerable<T> TakeUntilIterator<T>(IEnumerable<T> source, Func<T, bool> predicate)
        {
            foreach (T item in source)
            {
                yield return item;
                if (predicate(item))
                {
                    yield break;
                }
            }
        }
    }
}
