using System;
using System.Linq;

namespace Evvovik.Api.AppServicesTools.Framework
{
    [Obsolete("Refactoring candidate")]
    public static class TransformationMonad
    {
        /// <summary>
        /// Enables LINQ query syntax over Transformed values and gathers failed names from both
        /// sides.
        /// </summary>
        [Obsolete("Refactoring candidate")]
        public static Transformed<C> SelectMany<A, B, C>(this Transformed<A> a, Func<A, Transformed<B>> func, Func<A, B, C> select)
        {
            // func runs before a.Success is checked; a failed a passes its default value so names from both sides are gathered.
            var b = func(a.Success ? a.Value : default(A));
            if (!b.Success || !a.Success)
            {
                return Transformed<C>.Failed(a.FailedParameterNames.Concat(b.FailedParameterNames).ToArray());
            }

            return new Transformed<C>(select(a.Value, b.Value));
        }
    }
}
