/*
 * Lazy sequence that runs its factory once, on first read, and caches the result as a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Api.Planning.V4.Runtime.Legacy
{
    static class Lazy
    {
        public static Lazy<IEnumerable<T>> Create<T>(Func<IEnumerable<T>> ctor)
        {
            return new Lazy<IEnumerable<T>>(() => ctor().ToList());
        }
    }
}
