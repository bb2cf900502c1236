/*
 * Builds WPF dependency properties from a property-access lambda: the name comes from the accessed
 * member and the value type from the lambda's result type. Each public overload wraps its default
 * value and typed callbacks in PropertyMetadata and passes it to one private helper, which
 * registers the property against the owner type.
 */
using System;
using System.Linq.Expressions;
using System.Windows;

namespace VelnoLin.Fundamentals.UI.Controls.Common
{
    public static class DependencyPropertyUtil
    {
        public static DependencyProperty Register<TProperty, TOwner>(Expression<Func<TOwner, TProperty>> nameExpression)
        {
            // With no default given, the property's default value is null.
            return RegisterWithMetadata<TProperty, TOwner>(nameExpression, new PropertyMetadata(null));
        }

        public static DependencyProperty Register<TProperty, TOwner>(Expression<Func<TOwner, TProperty>> nameExpression, TProperty defaultValue)
        {
            return RegisterWithMetadata<TProperty, TOwner>(nameExpression, new PropertyMetadata(defaultValue));
        }

        public static DependencyProperty Register<TProperty, TOwner>(
            Expression<Func<TOwner, TProperty>> nameExpression,
            Action<TOwner, TProperty, TProperty> propertyChangedCallback)
            where TOwner : DependencyObject
        {
            // The untyped WPF callback is adapted by casting the sender to the owner type and the
            // old and new values to the property type.
            return RegisterWithMetadata<TProperty, TOwner>(nameExpression,
                new PropertyMetadata((dobj, args) => propertyChangedCallback((TOwner)dobj, (TProperty)args.OldValue, (TProperty)args.NewValue)));
        }

        public static DependencyProperty Register<TProperty, TOwner>(
            Expression<Func<TOwner, TProperty>> nameExpression, 
            TProperty defaultValue,
            Action<TOwner, TProperty, TProperty> propertyChangedCallback)
            where TOwner : DependencyObject
        {
            return RegisterWithMetadata<TProperty, TOwner>(nameExpression, 
                new PropertyMetadata(defaultValue, (dobj, args) => propertyChangedCallback((TOwner)dobj, (TProperty)args.OldValue, (TProperty)args.NewValue)));
        }

        public static DependencyProperty Register<TProperty, TOwner>(
            Expression<Func<TOwner, TProperty>> nameExpression, 
            TProperty defaultValue,
            Action<TOwner, TProperty, TProperty> propertyChangedCallback, 
            Func<TOwner, TProperty, TProperty> coerceCallback)
            where TOwner : DependencyObject
        {
            // Coercion is adapted the same way, and the value it returns becomes the property's
            // effective value.
            return RegisterWithMetadata<TProperty, TOwner>(nameExpression, 
                new PropertyMetadata(defaultValue, 
                    (dobj, args) => propertyChangedCallback((TOwner)dobj, (TProperty)args.OldValue, (TProperty)args.NewValue),
                    (o, value) => coerceCallback((TOwner)o, (TProperty)value)));
        }

        private static DependencyProperty RegisterWithMetadata<TProperty, TOwner>(Expression<Func<TOwner, TProperty>> nameExpression, object metadata)
        {
            // The lambda body must be a plain member access such as x => x.Width, which gives the
            // name "Width"; any other body fails the cast and throws InvalidCastException.
            return DependencyProperty.Register(((MemberExpression)nameExpression.Body).Member.Name, typeof(TProperty), typeof(TOwner), (PropertyMetadata)metadata);
        }
    }
}
