/*
 * Extracts the member name from a lambda such as () => model.LastName. It returns an empty string
 * for a null expression or for any body that is not a member access.
 */
using System;
using System.Linq.Expressions;

namespace Evvovik.Sidexis.SlidaCore.Extensions
{
    public static class SlidaExpression
    {
        public static string GetName(this Expression<Func<string>> expression)
        {
            if (expression == null)
                return string.Empty;

            if (expression.Body is MemberExpression memberExpression)
            {
                return memberExpression.Member.Name;
            }

            // This falls back to a member access wrapped in a unary node, such as a conversion.
            if((memberExpression = (expression.Body as UnaryExpression)?.Operand as MemberExpression) != null)
            {
                return memberExpression.Member.Name;
            }

            return string.Empty;
        }

        public static string GetName(this Expression<Func<object>> expression)
        {
            if (expression == null)
                return string.Empty;

            if (expression.Body is MemberExpression memberExpression)
            {
                return memberExpression.Member.Name;
            }

            // For Func<object>, a value-type member such as an int property is boxed through a
            // Convert node, so the member access is that node's operand.
            if ((memberExpression = (expression.Body as UnaryExpression)?.Operand as MemberExpression) != null)
            {
                return memberExpression.Member.Name;
            }

            return string.Empty;
        }
    }
}
