using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace VelnoLin.Tools.Extensions
{
    public static class PropertyChangedEventHandlerExtensions
    {
        /// <summary>
        /// Raises the event for the property the lambda names (<c>() => Name</c>); the sender is the
        /// object the property is read from (the instance the lambda captures). Does nothing without
        /// subscribers.
        /// </summary>
        public static void RaisePropertyChanged<T>(this PropertyChangedEventHandler handler, Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException(nameof(propertyExpression));
            }

            var body = propertyExpression.Body;
            while (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
            {
                body = unary.Operand;
            }

            if (!(body is MemberExpression member))
            {
                throw new ArgumentException("The expression does not name a property: " + propertyExpression, nameof(propertyExpression));
            }

            if (handler == null)
            {
                return;
            }

            var sender = member.Expression is ConstantExpression constant ? constant.Value : null;
            handler(sender, new PropertyChangedEventArgs(member.Member.Name));
        }
    }
}
