using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Sidexis.SlidaCore.Extensions
{
    public static class ArrayExtensions
    {
        [Flags]
        public enum ArraySplitOptions
        {
            None, 
            PreserveDelimiter
        }

        /// <summary>
        /// Splits the primary array using the specified split array.
        /// </summary>
        /// <param name="contentArray">Primary array to split.</param>
        /// <param name="splitArray">Array to use as splitter.</param>
        /// <returns>A list of smaller arrays after the splitting.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static List<T[]> Split<T>(this T[] contentArray, T[] splitArray) where T : IEquatable<T>, new()
        {
            return Split(contentArray, splitArray, ArraySplitOptions.None);
        }

        /// <summary>
        /// Splits the primary array using the specified split array.
        /// </summary>
        /// <param name="contentArray">Primary array to split.</param>
        /// <param name="splitArray">Array to use as splitter.</param>
        /// <returns>A list of smaller arrays after the splitting.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static List<T[]> Split<T>(this T[] contentArray, T[] splitArray, ArraySplitOptions splitOptions) where T : IEquatable<T>, new()
        {
            // Null arguments throw, while an empty delimiter or content shorter than the delimiter
            // returns an empty list instead.
            if (contentArray == null)
                throw new ArgumentNullException(nameof(contentArray));
            if (splitArray == null)
                throw new ArgumentNullException(nameof(splitArray));

            var result = new List<T[]>();

            if (contentArray.Length < splitArray.Length || splitArray.Length < 1)
                return result;

            var length = contentArray.Length;
            var splitLength = splitArray.Length;
            var splitArraySegment = new ArraySegment<T>(splitArray);
            var startOfSegment = 0;

            // Scans every start position where a whole delimiter still fits. Example: content
            // {1,0,0,2,0,0} with delimiter {0,0} gives {1} and {2}; nothing follows the last
            // match, so no trailing empty part is added.
            for (var i = 0; i <= length - splitLength; i++)
            {
                var contentArraySegment = new ArraySegment<T>(contentArray, i, splitLength);

                // Comparing the first element first skips building the full sequence comparison at
                // most positions.
                if (!contentArray[i].Equals(splitArray[0])
                    || !contentArraySegment.SequenceEqual(splitArraySegment))
                    continue;

                // Delimiters next to each other, or one at index 0, give an empty part here.
                var subLength = i - startOfSegment;

                result.Add(splitOptions.HasFlag(ArraySplitOptions.PreserveDelimiter)
                    ? new ArraySegment<T>(contentArray, startOfSegment, subLength + splitLength).ToArray()
                    : new ArraySegment<T>(contentArray, startOfSegment, subLength).ToArray());

                // The next part starts right after the matched delimiter.
                startOfSegment = startOfSegment + subLength + splitLength;
                // Together with the loop increment this jumps past the delimiter, so matches never
                // overlap: {0,0,0} split on {0,0} matches once and leaves {0}.
                i += splitLength - 1;
            }

            // True only when the content ended exactly on a delimiter.
            if (startOfSegment >= length)
                return result;

            var finalSubLength = length - startOfSegment;
            var remaining = new ArraySegment<T>(contentArray, startOfSegment, finalSubLength);

            // The tail never keeps a delimiter, even with PreserveDelimiter, since it follows the
            // last match.
            result.Add(remaining.ToArray());

            return result;
        }
    }
}
