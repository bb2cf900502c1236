/*
 * Defers building a sequence until first use, then keeps it as a list for later reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Api.Planning.V5.Runtime.Legacy
{
    internal static class Lazy
    {
        public static Lazy<IEnumerable<T>> Create<T>(Func<IEnumerable<T>> ctor)
        {
            // ToList runs the query once, so repeated reads reuse the stored items instead of
            // re-enumerating ctor's result.
            return new Lazy<IEnumerable<T>>(() => ctor().ToList());
        }
    }
}
