/*
 * Shows a boolean runtime parameter as a checkbox that starts from its current value and, only
 * when the parameter can be set, writes each check or uncheck back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Tools.ParameterTypeSystem;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    public partial class BooleanFilterControl : UserControl
    {
        public BooleanFilterControl(IBooleanRuntimeParameter parameter)
        {
            Parameter = parameter;
            InitializeComponent();
            this.chbBoolFilter.IsChecked = Convert.ToBoolean(Parameter.GetValue());
            this.chbBoolFilter.IsEnabled = parameter.CanSet;
            // The handlers are attached after IsChecked is first set, so showing the initial value
            // never writes it back.
            if (parameter.CanSet)
            {
                this.chbBoolFilter.Checked +=
                    (s, e) => Parameter.SetValue(true);
                this.chbBoolFilter.Unchecked +=
                    (s, e) => Parameter.SetValue(false);
            }
        }

        public IBooleanRuntimeParameter Parameter { get; private set; }


    }
}
