/*
 * Shows one enum runtime parameter in a combo box and, only when it is settable, writes the
 * underlying value of each new selection back.
 */
using VelnoLin.Tools.ParameterTypeSystem;
using System.Windows.Controls;
using System.Windows;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    /// <summary>
    /// Interaction logic for EnumFilterControl.xaml
    /// </summary>
    public partial class EnumFilterControl : UserControl
    {
        public EnumFilterControl(IEnumRuntimeParameter parameter)
        {
            Parameter = parameter;

            InitializeComponent();

            // Selected before the handler is attached, so the initial selection does not trigger a
            // write.
            comboBox.SelectedItem = Parameter.GetValue();
            comboBox.IsEnabled = parameter.CanSet;

            if (parameter.CanSet)
                comboBox.SelectionChanged += (s, e) => Parameter.SetValue(((EnumValue)comboBox.SelectedItem).Value);
        }

        public IEnumRuntimeParameter Parameter { get; private set; }
    }
}
