/*
 * Shows a double or integer runtime parameter in a numeric adjuster and, only when it is settable,
 * writes each changed value back.
 */
using VelnoLin.Tools.ParameterTypeSystem;
using System.Windows.Controls;
using System;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    /// <summary>
    /// Interaction logic for NumericFilterControl.xaml
    /// </summary>
    public partial class NumericFilterControl : UserControl
    {
        public NumericFilterControl( IRuntimeParameter runtimeParameter)
        {
            Parameter = runtimeParameter;
            InitializeComponent();

            double value = System.Convert.ToDouble( Parameter.GetValue());
            parameterAdjust.Value = value;
            parameterAdjust.IsEnabled = runtimeParameter.CanSet;
            if (runtimeParameter.CanSet)
                parameterAdjust.ValueChanged += new Action ( () => Parameter.SetValue(parameterAdjust.Value));
        }

        public IRuntimeParameter Parameter { get; private set; }
    }
}
