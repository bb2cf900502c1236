using System.Linq;
using System.Windows.Controls;
using VelnoLin.Tools.ParameterTypeSystem;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    public partial class EnumFilterControl : UserControl
    {
        public EnumFilterControl(IEnumRuntimeParameter parameter)
        {
            Parameter = parameter;
            InitializeComponent();

            // The combo box lists the parameter's values by display name and starts on the current
            // one.
            comboBox.DisplayMemberPath = nameof(EnumValue.DisplayName);
            comboBox.ItemsSource = parameter.Values;
            comboBox.SelectedItem = parameter.Values.FirstOrDefault(v => Equals(v.Value, parameter.GetValue()));
            comboBox.IsEnabled = parameter.CanSet;
            // The handler is attached after the initial selection, so showing the stored value
            // never writes it back.
            if (parameter.CanSet)
                comboBox.SelectionChanged += (s, e) => Parameter.SetValue(((EnumValue)comboBox.SelectedItem)?.Value);
        }

        /// <summary>
        /// Gets or sets the parameter.
        /// </summary>
        public IEnumRuntimeParameter Parameter
        {
            get;
            private set;
        }
    }
}
