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
            // func runs before a.Success is checked, and a.Value throws a 400 if a already failed.
            var b = func(a.Value);
            if (!b.Success || !a.Success)
            {
                return Transformed<C>.Failed(a.FailedParameterNames.Concat(b.FailedParameterNames).ToArray());
            }

            return new Transformed<C>(select(a.Value, b.Value));
        }
    }
}
