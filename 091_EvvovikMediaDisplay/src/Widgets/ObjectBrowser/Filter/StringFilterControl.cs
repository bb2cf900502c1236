using System.Windows.Controls;
using VelnoLin.Tools.ParameterTypeSystem;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Filter
{
    /// <summary>
    /// Editor of a text filter parameter: a text box showing the current value, writing each change
    /// back when the parameter can be set.
    /// </summary>
    public class StringFilterControl : UserControl
    {
        public StringFilterControl(IStringRuntimeParameter parameter)
        {
            Parameter = parameter;

            var textBox = new TextBox { Text = parameter.GetValue(), IsEnabled = parameter.CanSet, ToolTip = parameter.Name };
            if (parameter.CanSet)
                textBox.TextChanged += (s, e) => Parameter.SetValue(textBox.Text);

            Content = textBox;
        }

        public IStringRuntimeParameter Parameter { get; private set; }
    }
}
