using System;
using System.Linq.Expressions;
using VelnoLin.Infrastructure.Core;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Member names read from lambdas, so a renamed property renames its key too.
    /// </summary>
    public static class ExpressionExtensions
    {
        /// <summary>
        /// The name of the member the lambda's body accesses last: "LastName" for
        /// <c>() => token.IdData.LastName</c>. Throws <see cref="ArgumentException"/> when the body is no member access.
        /// </summary>
        public static string GetName<T>(this Expression<Func<T>> expression)
        {
            var name = ExpressionMemberName.Of(expression);
            if (name == null)
            {
                throw new ArgumentException("The expression does not access a member: " + expression, nameof(expression));
            }

            return name;
        }
    }
}
