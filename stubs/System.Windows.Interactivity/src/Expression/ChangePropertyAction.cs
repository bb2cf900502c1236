// Stands in for ChangePropertyAction of the Blend SDK's Microsoft.Expression.Interactions: when
// its trigger fires, sets the property named PropertyName on the target object to Value.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Interactivity;

namespace Microsoft.Expression.Interactivity.Core
{
    /// <summary>
    /// No Duration, Increment or Ease here, unlike the Blend SDK class, which can animate the
    /// change or add Value to it.
    /// </summary>
    public class ChangePropertyAction : TargetedTriggerAction<object>
    {
        public static readonly DependencyProperty PropertyNameProperty = DependencyProperty.Register(
            "PropertyName", typeof(string), typeof(ChangePropertyAction), null);

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(object), typeof(ChangePropertyAction), null);

        public string PropertyName
        {
            get => (string)GetValue(PropertyNameProperty);
            set => SetValue(PropertyNameProperty, value);
        }

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            var target = Target;
            if (AssociatedObject == null || string.IsNullOrEmpty(PropertyName) || target == null)
            {
                return;
            }

            var property = target.GetType().GetProperty(PropertyName);
            if (property == null || !property.CanWrite)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                    "{0} has no writable property named {1}.", target.GetType().Name, PropertyName));
            }

            property.SetValue(target, ConvertValue(Value, property.PropertyType), null);
        }

        private static object ConvertValue(object value, Type propertyType)
        {
            if (value == null || propertyType.IsInstanceOfType(value))
            {
                return value;
            }

            var converter = TypeDescriptor.GetConverter(propertyType);
            if (converter.CanConvertFrom(value.GetType()))
            {
                return converter.ConvertFrom(null, CultureInfo.InvariantCulture, value);
            }

            return Convert.ChangeType(value, propertyType, CultureInfo.InvariantCulture);
        }
    }
}
