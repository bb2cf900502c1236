/*
 * Shows one boolean runtime parameter as a checkbox and, only when it is settable, writes each
 * check or uncheck straight back.
 */
using VelnoLin.Tools.ParameterTypeSystem;
using System.Windows.Controls;
using System;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    /// <summary>
    /// Interaction logic for BooleanFilterControl.xaml
    /// </summary>
    public partial class BooleanFilterControl : UserControl
    {
        public BooleanFilterControl(IBooleanRuntimeParameter parameter)
        {
            Parameter = parameter;

            InitializeComponent();

            // Set before the handlers are attached, so loading the initial state never writes back
            // to the parameter.
            chbBoolFilter.IsChecked = System.Convert.ToBoolean(Parameter.GetValue());
            chbBoolFilter.IsEnabled = parameter.CanSet;

            if (parameter.CanSet)
            {
                chbBoolFilter.Checked += (s, e) => Parameter.SetValue(true);
                chbBoolFilter.Unchecked += (s, e) => Parameter.SetValue(false);
            }
        }

        public IBooleanRuntimeParameter Parameter { get; private set; }
    }
}
