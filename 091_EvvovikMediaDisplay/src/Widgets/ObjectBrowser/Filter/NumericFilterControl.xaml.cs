/*
 * Shows a runtime parameter's numeric value in an adjuster control and writes user edits back to
 * it only when the parameter is settable.
 */
using System;
using System.Windows.Controls;
using VelnoLin.Tools.ParameterTypeSystem;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    /// <summary>
    /// Interaction logic for NumericFilterControl.xaml
    /// </summary>
    public partial class NumericFilterControl : UserControl
    {
        public NumericFilterControl(IRuntimeParameter runtimeParameter)
        {
            Parameter = runtimeParameter;
            InitializeComponent();

            // This must follow InitializeComponent, which creates parameterAdjust; it also runs
            // before the handler below is attached, so loading the initial value is never written
            // back.
            parameterAdjust.Value = Convert.ToDouble(Parameter.GetValue());
            parameterAdjust.IsEnabled = runtimeParameter.CanSet;
            if (runtimeParameter.CanSet)
                parameterAdjust.ValueChanged += () => Parameter.SetValue(parameterAdjust.Value);
        }

        public IRuntimeParameter Parameter { get; private set; }
    }
}
