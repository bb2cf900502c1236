/*
 * Shows a labeled value whose text and tooltip are bound to Value on the ctrlBusyLoader element,
 * optionally narrowed by a property path. ValuePath is the only property with a change callback.
 * Setting it rebuilds both bindings through SetValuePathBindings, which the constructor also calls
 * once after InitializeComponent. The other dependency properties only store values and have no
 * logic in this class.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Evvovik.PatientManagement.View
{
    public partial class LabeledValueBox : UserControl
    {
        #region properties

        public static readonly DependencyProperty ValueBoxProperty = DependencyProperty.Register(nameof(ValueBox), typeof(object), typeof(LabeledValueBox), new PropertyMetadata(default(object)));
        public object ValueBox
        {
            get => GetValue(ValueBoxProperty);
            set => SetValue(ValueBoxProperty, value);
        }

        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(string), typeof(LabeledValueBox), new PropertyMetadata(default(string)));
        public string Label
        {
            get => (string) GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public static readonly DependencyProperty ValueAutomationIdProperty = DependencyProperty.Register(nameof(ValueAutomationId), typeof(string), typeof(LabeledValueBox), new PropertyMetadata(default(string)));
        public string ValueAutomationId
        {
            get => (string) GetValue(ValueAutomationIdProperty);
            set => SetValue(ValueAutomationIdProperty, value);
        }

        public static readonly DependencyProperty LabelAutomationIdProperty = DependencyProperty.Register(nameof(LabelAutomationId), typeof(string), typeof(LabeledValueBox), new PropertyMetadata(default(string)));
        public string LabelAutomationId
        {
            get => (string) GetValue(LabelAutomationIdProperty);
            set => SetValue(LabelAutomationIdProperty, value);
        }

        /// <summary>
        /// Defaults to an empty string rather than null, so the interpolation in
        /// SetValuePathBindings yields a usable path before any value is assigned.
        /// </summary>
        public static readonly DependencyProperty ValuePathProperty = DependencyProperty.Register(nameof(ValuePath), typeof(string), typeof(LabeledValueBox), new FrameworkPropertyMetadata(string.Empty, OnValuePathChanged));
        public string ValuePath
        {
            get => (string)GetValue(ValuePathProperty);
            set => SetValue(ValuePathProperty, value);
        }

        /// <summary>
        /// Bindings are rebuilt when ValuePath changes. With the default empty string no
        /// callback fires, so the constructor sets the initial bindings.
        /// </summary>
        private static void OnValuePathChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            ((LabeledValueBox)dependencyObject).SetValuePathBindings((string) args.NewValue);
        }

        private void SetValuePathBindings(string valuePath)
        {
            // Trimming the trailing dot lets an empty path bind to Value itself: "" gives "Value."
            // and then "Value", while "Name" gives "Value.Name".
            var tooltipBindingPath = $"Value.{valuePath}".TrimEnd('.');
            // OneWay keeps text typed into the box from writing back to the source, and the empty
            // fallback shows blank text when the path cannot be resolved.
            txtblkValue.SetBinding(TextBox.TextProperty, new Binding(tooltipBindingPath) { Source = ctrlBusyLoader, FallbackValue = string.Empty, Mode = BindingMode.OneWay});
            // Uses the same path so the tooltip repeats the displayed value; calling SetBinding
            // again replaces the earlier binding on each property, so repeated path changes do not
            // stack bindings.
            txtblkValue.SetBinding(ToolTipProperty, new Binding(tooltipBindingPath) { Source = ctrlBusyLoader, FallbackValue = string.Empty});
        }

        #endregion

        public LabeledValueBox()
        {
            // Must run first because it creates txtblkValue and ctrlBusyLoader, which
            // SetValuePathBindings dereferences.
            InitializeComponent();
            SetValuePathBindings(ValuePath);
        }
    }
}
