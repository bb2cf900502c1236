/*
 * Adds a lazy reverse enumeration over lists that walks indexes from last to first instead of
 * building a reversed copy.
 */
namespace SidexisLinkServer.API {
    #region

    using System.Collections.Generic;

    #endregion

    public static class Extensions {
        #region Public Methods and Operators

        public static IEnumerable<T> FastReverse<T>(this IList<T> items) {
            for (var i = items.Count - 1; i >= 0; i--) {
                yield return items[i];
            }
        }

        #endregion
    }
}
