using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Data.Dto.Protobuf.Contracts.Tools
{
    /// <summary>
    /// Extensions for IEnumerable
    /// </summary>
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// Map one collection to another via delegate.
        /// </summary>
        /// <typeparam name="TSource">The source type.</typeparam>
        /// <typeparam name="TResult">The result type.</typeparam>
        /// <param name="source">The collection to select.</param>
        /// <param name="selector">The selector.</param>
        /// <returns>An array of type <typeparamref name="TResult"/>.</returns>
        public static TResult[] ToArray<TSource, TResult>(this IEnumerable<TSource> source,
            Func<TSource, TResult> selector)

        {
            // The check runs eagerly here, so a null source fails at the call rather than later
            // during enumeration.
            if (source == null)
                throw new ArgumentNullException(nameof(source));


            // A null selector is not checked here and is left to Select.
            return source.Select(selector).ToArray();
        }
    }
}
