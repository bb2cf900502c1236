/*
 * Throws ArgumentNullException carrying the name from objectFunc.GetName() when the extended
 * object itself is null, and otherwise returns doing nothing.
 */
using System;
using System.Linq.Expressions;

namespace Evvovik.Sidexis.SlidaCore.Extensions
{
    public static class AssertionExtensions
    {
        public static void AssertNotNull(this object context, Expression<Func<object>> objectFunc)
        {
            if (context != null)
            {
                return;
            }

            throw new ArgumentNullException(objectFunc.GetName());
        }
    }
}
