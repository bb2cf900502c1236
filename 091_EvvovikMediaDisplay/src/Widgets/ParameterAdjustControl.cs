/*
 * A WPF control that exposes a heading, a minimum, a maximum and a value as dependency properties,
 * so each can be bound, animated or styled. It raises a parameterless ValueChanged event each time
 * Value changes. The static constructor points the default style key at this type, so the
 * control's appearance comes from a style keyed on ParameterAdjustControl. Minimum and Maximum are
 * only stored: nothing here clamps Value to them.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.MediaDisplay.Widgets
{
    public class ParameterAdjustControl : Control
    {
        public static readonly DependencyProperty HeadingProperty = DependencyProperty.Register("Heading", typeof(string), typeof(ParameterAdjustControl), new PropertyMetadata(default(string)));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(ParameterAdjustControl), new PropertyMetadata(default(double)));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(ParameterAdjustControl), new PropertyMetadata(default(double)));
        /// <summary>
        /// The change callback casts the sender back to this control and forwards to
        /// OnValueChanged. WPF calls it only when the effective value actually differs, so
        /// assigning the current value again raises no event.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(ParameterAdjustControl), new PropertyMetadata(0.0, (s, e) => ((ParameterAdjustControl)s).OnValueChanged()));

        public event Action ValueChanged;

        public string Heading
        {
            get { return (string)GetValue(HeadingProperty); }
            set { SetValue(HeadingProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private void OnValueChanged()
        {
            // Reading the delegate into a local first means a handler removed between the check
            // and the call cannot cause a null dereference.
            var eventHandler = ValueChanged;
            eventHandler?.Invoke();
        }

        static ParameterAdjustControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ParameterAdjustControl), new FrameworkPropertyMetadata(typeof(ParameterAdjustControl)));
        }
    }
}
