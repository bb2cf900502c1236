using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace VelnoLin.Fundamentals.UI.Controls.Extensions
{
    /// <summary>Extends <see cref="IEnumerable{TItem}"/></summary>
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// Returns true when the enumerable is null or is empty (no elements). False if not.
        /// </summary>
        /// <typeparam name="TItem">Item type of the enumerable.</typeparam>
        /// <param name="enumerable">Enumerable to check for null or empty.</param>
        /// <returns>True when the enumerable is null or is empty (no elements). False if not.</returns>
        [DebuggerNonUserCode]
        public static bool IsNullOrEmpty<TItem>(this IEnumerable<TItem> enumerable)
        {
            // Any() may start enumerating, so a lazy or single-pass source is partially consumed
            // by this check.
            return enumerable == null
                || !enumerable.Any();
        }

        /// <summary>
        /// Returns true when the enumerable is not null and has elements (is not empty). False if null or empty.
        /// </summary>
        /// <typeparam name="TItem">Item type of the enumerable.</typeparam>
        /// <param name="enumerable">Enumerable to check for not null or not empty.</param>
        /// <returns>True when the enumerable is not null or is not empty (has elements).</returns>
        [DebuggerNonUserCode]
        public static bool IsNotNullOrEmpty<TItem>(this IEnumerable<TItem> enumerable)
            => !enumerable.IsNullOrEmpty();

        /// <summary>
        /// Returns an enumeration of items where the first item is the item itself.
        /// </summary>
        /// <typeparam name="TItem">Item type.</typeparam>
        /// <param name="item">The item to be provided as a enumeration of items.</param>
        /// <returns>Enumeration of items, where the first item is <paramref name="item"/>.</returns>
        [DebuggerNonUserCode]
        public static IEnumerable<TItem> AsEnumerable<TItem>(this TItem item)
        {
            // The sequence is deferred and always yields exactly one element, even when the item
            // is null.
            yield return item;
        }

        /// <summary>
        /// Returns an enumeration of items including an item to be added as last within the enumeration.
        /// </summary>
        /// <typeparam name="TItem">Item type.</typeparam>
        /// <param name="enumerable">Enumeration of items.</param>
        /// <param name="item">Item to be appended as last element within the returned enumeration.</param>
        /// <returns>Enumeration of items including an item to be added as last within the enumeration.</returns>
        [DebuggerNonUserCode]
        public static IEnumerable<TItem> Append<TItem>(this IEnumerable<TItem> enumerable, TItem item)
        {
            // This overload may be ambiguous with System.Linq's Append where both are in scope.
            // The result is lazy, so the enumerable is not read until it is iterated.
            return enumerable.Concat(item.AsEnumerable());
        }

        /// <summary>
        /// Executes the delegate for each item in the enumeration.
        /// </summary>
        /// <typeparam name="TItem">Item type.</typeparam>
        /// <param name="enumeration">Enumeration to be iterated.</param>
        /// <param name="action">Action to be performed for each item.</param>
        /// <returns>Enumeration of items.</returns>
        [DebuggerNonUserCode]
        public static IEnumerable<TItem> ForEach<TItem>(this IEnumerable<TItem> enumeration, Action<TItem> action)
        {
            return enumeration.ForEach((item, i) => action(item));
        }

        /// <summary>
        /// Executes the delegate for each item in the enumeration.
        /// </summary>
        /// <typeparam name="TItem">Item type.</typeparam>
        /// <param name="enumeration">Enumeration to be iterated.</param>
        /// <param name="action">Action to be performed for each item. First is the item, second is index of the item.</param>
        /// <returns>Enumeration of items.</returns>
        [DebuggerNonUserCode]
        public static IEnumerable<TItem> ForEach<TItem>(this IEnumerable<TItem> enumeration, Action<TItem, int> action)
        {
            // Only the action is checked. A null enumeration fails at the foreach with the
            // runtime's own exception.
            if (action == null)
                throw new ArgumentException("Action must not be null.");

            var i = 0;

            // The iteration happens eagerly, here and now, not deferred.
            foreach (var item in enumeration)
                action(item, i++);

            // The same instance is returned rather than a buffer. Iterating it again will
            // enumerate the source a second time.
            return enumeration;
        }

        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            return source.MinBy(selector, Comparer<TKey>.Default);
        }

        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IEnumerable<Tuple<TKey, TValue>> tuples)
        {
            // Duplicate Item1 keys make the LINQ ToDictionary throw.
            return tuples.ToDictionary(key => key.Item1, value => value.Item2);
        }

        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
        {
            if (source == null)
                throw new ArgumentException("Source must not be null.");

            if (selector == null)
                throw new ArgumentException("Selector must not be null.");

            if (comparer == null)
                throw new ArgumentException("Comparer must not be null.");

            using (IEnumerator<TSource> sourceIterator = source.GetEnumerator())
            {
                // An empty source throws instead of returning a default value.
                if (!sourceIterator.MoveNext())
                    throw new InvalidOperationException("Sequence was empty");

                TSource min = sourceIterator.Current;
                TKey minKey = selector(min);

                while (sourceIterator.MoveNext())
                {
                    TSource candidate = sourceIterator.Current;
                    TKey candidateKey = selector(candidate);

                    // The strict less-than keeps the first element among equal minimum keys.
                    if (comparer.Compare(candidateKey, minKey) < 0)
                    {
                        min = candidate;
                        minKey = candidateKey;
                    }
                }
                return min;
            }
        }

        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            // The default comparer for TKey is used. Because of yield, the argument checks and the
            // set creation are deferred until the result is first enumerated.
            HashSet<TKey> hashSet = new HashSet<TKey>();

            foreach (var element in source)
                if (hashSet.Add(keySelector(element)))
                    yield return element;
        }

        public static bool SequenceEqual<T>(this IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> equalityCompareFunc)
        {
            // Only Equals is consulted by SequenceEqual, element by element and in order.
            return first.SequenceEqual(second, MyEqComparer<T>.Create(equalityCompareFunc));
        }

        private class MyEqComparer<T> : EqualityComparer<T>
        {
            public static IEqualityComparer<T> Create(Func<T, T, bool> equals)
            {
                return new MyEqComparer<T>(equals);
            }

            private readonly Func<T, T, bool> _equals;

            public MyEqComparer(Func<T, T, bool> equals)
            {
                _equals = equals;
            }

            public override bool Equals(T x, T y)
            {
                return _equals(x, y);
            }

            public override int GetHashCode(T obj)
            {
                // A constant hash sends every comparison to Equals. Any hash-based use of this
                // comparer would therefore treat all items as possible matches.
                return 0;
            }
        }


        /// <summary>
        /// First of empty collection throws an InvalidOperationException.
        /// With this extension, the exception will get a speaking description.
        /// </summary>
        public static T First<T>(this IEnumerable<T> instance, string errorHint)
        {
            // A null first element is returned as is; only an empty sequence throws.
            var list = instance.Take(1).ToList();
            T result = list.FirstOrDefault();

            if (list.Count == 0)
            {
                throw new InvalidOperationException(errorHint + " - Sequence contains no elements.");
            }

            return result;
        }

        /// <summary>
        /// Single of empty collection throws an InvalidOperationException.
        /// With this extension, the exception will get a speaking description.
        /// </summary>
        public static T Single<T>(this IEnumerable<T> instance, string errorHint)
        {
            // A sequence with more than one element throws from SingleOrDefault with the same
            // hint. Here, a single null element is returned as is.
            var list = instance.ToList();
            T result = list.SingleOrDefault(errorHint);

            if (list.Count == 0)
            {
                throw new InvalidOperationException(errorHint + " - Sequence contains no elements.");
            }

            return result;
        }

        public static T SingleOrDefault<T>(this IEnumerable<T> instance, string errorHint)
        {
            // The whole sequence is materialized in order to count it, so infinite sequences never
            // return.
            var list = instance.ToList();

            if (list.Count > 1)
            {
                throw new InvalidOperationException(errorHint + " - Sequence contains more than one element.");
            }

            return list.FirstOrDefault(); // If list.Count == 0, FirstOrDefault gets default(T) and does *not* throw exception.
        }

        public static bool In<T>(this T elem, params T[] elems)
        {
            // The elements are compared with the default equality for T. Passing a null array
            // throws.
            return elems.Contains(elem);
        }
    }
}
