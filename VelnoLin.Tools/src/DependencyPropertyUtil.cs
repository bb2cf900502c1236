using System;
using System.Linq.Expressions;
using System.Windows;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Registers dependency properties from a property expression, so the property's name and type
    /// are taken from the CLR wrapper instead of being spelled out.
    /// </summary>
    public static class DependencyPropertyUtil
    {
        /// <summary>
        /// Registers the property that <paramref name="property"/> names on <typeparamref name="TOwner"/>,
        /// with the type's default value. <paramref name="changed"/>, if given, is called with the owner,
        /// the old and the new value whenever the value changes.
        /// </summary>
        public static DependencyProperty Register<TValue, TOwner>(Expression<Func<TOwner, TValue>> property, Action<TOwner, TValue, TValue> changed = null)
            where TOwner : DependencyObject
        {
            var name = GetPropertyName(property);
            var metadata = changed == null
                ? new PropertyMetadata(default(TValue))
                : new PropertyMetadata(default(TValue), (d, e) => changed((TOwner)d, (TValue)e.OldValue, (TValue)e.NewValue));

            return DependencyProperty.Register(name, typeof(TValue), typeof(TOwner), metadata);
        }

        private static string GetPropertyName<TOwner, TValue>(Expression<Func<TOwner, TValue>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            if (body is MemberExpression member)
            {
                return member.Member.Name;
            }

            throw new ArgumentException("The expression must name a property of the owner.", nameof(property));
        }
    }
}
