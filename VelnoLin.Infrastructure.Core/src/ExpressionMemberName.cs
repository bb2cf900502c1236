using System;
using System.Linq.Expressions;

namespace VelnoLin.Infrastructure.Core
{
    /// <summary>
    /// Reads the name of the member a lambda such as <c>() => item.Name</c> points to.
    /// </summary>
    public static class ExpressionMemberName
    {
        /// <summary>
        /// Returns the name of the last member accessed by the lambda's body ("Name" for
        /// <c>() => item.Name</c>), the variable's name for a captured local (<c>() => value</c>),
        /// or null when the body is no member access.
        /// </summary>
        public static string Of(LambdaExpression expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }

            var body = expression.Body;

            // Value types and casts reach the lambda as Convert(member); the member is inside.
            while (body is UnaryExpression unary &&
                   (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked ||
                    unary.NodeType == ExpressionType.TypeAs))
            {
                body = unary.Operand;
            }

            switch (body)
            {
                case MemberExpression member:
                    return member.Member.Name;
                case MethodCallExpression call:
                    return call.Method.Name;
                case ParameterExpression parameter:
                    return parameter.Name;
                default:
                    return null;
            }
        }
    }
}
