using System;
using System.Linq.Expressions;
using VelnoLin.Infrastructure.Core;

namespace VelnoLin.Tools.Extensions
{
    public static class PropertyExtensions
    {
        /// <summary>
        /// The name of the property the lambda reads (<c>(T x) => x.Name</c> gives "Name"), so it can
        /// be looked up by reflection without a string literal.
        /// </summary>
        public static string GetPropertyName<T, TProperty>(Expression<Func<T, TProperty>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException(nameof(propertyExpression));
            }

            return ExpressionMemberName.Of(propertyExpression)
                   ?? throw new ArgumentException("The expression does not name a property: " + propertyExpression, nameof(propertyExpression));
        }
    }
}
