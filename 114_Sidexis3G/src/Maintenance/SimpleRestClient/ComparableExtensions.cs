using System;

namespace Sidexis3G.Maintenance.SimpleRestClient
{
    /// <summary>
    /// Comparison helpers for the version values the maintenance checks exchange with the server.
    /// </summary>
    public static class ComparableExtensions
    {
        /// <summary>
        /// <paramref name="ifLess"/> when <paramref name="value"/> is less than <paramref name="other"/>,
        /// <paramref name="ifEqual"/> when both are equal, else <paramref name="ifGreater"/>.
        /// </summary>
        public static TResult CompareToGiven<T, TResult>(this T value, T other, TResult ifLess, TResult ifEqual, TResult ifGreater)
            where T : IComparable<T>
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            var comparison = value.CompareTo(other);
            if (comparison < 0)
            {
                return ifLess;
            }

            return comparison == 0 ? ifEqual : ifGreater;
        }
    }
}
