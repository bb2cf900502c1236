/*
 * Shows one string runtime parameter in a text box and, only when it is settable, writes the text
 * back on every change.
 */
using VelnoLin.Tools.ParameterTypeSystem;
using System.Windows.Controls;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    /// <summary>
    /// Interaction logic for StringFilterControl.xaml
    /// </summary>
    public partial class StringFilterControl : UserControl
    {
        public StringFilterControl(IStringRuntimeParameter parameter)
        {
            Parameter = parameter;

            InitializeComponent();

            // Filled before TextChanged is hooked up, so the initial text does not write back;
            // after that, each keystroke updates the parameter.
            txtStringFilter.Text = Parameter.GetValue();
            txtStringFilter.IsEnabled = parameter.CanSet;

            if (parameter.CanSet)
                txtStringFilter.TextChanged += (s, e) => Parameter.SetValue(txtStringFilter.Text);
        }
        
        public IStringRuntimeParameter Parameter { get; private set; }
    }
}
