using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets.ButtonWidget
{
    /// <summary>
    /// The button of a command widget: shows the icon, binds the command and the tool tip of its
    /// view model.
    /// </summary>
    public class ButtonWidgetView : Button, IWidgetView
    {
        public ButtonWidgetView()
        {
            // The paths are resolved by name against DataContext, which the ViewModel setter
            // assigns. The view model must expose properties named Command and ToolTip.
            SetBinding(CommandProperty, new Binding("Command"));
            SetBinding(ToolTipProperty, new Binding("ToolTip"));
            // Without this, the disabled tool tip would never be shown.
            ToolTipService.SetShowOnDisabled(this, true);
        }

        public IWidgetViewModel ViewModel
        {
            get => DataContext as IWidgetViewModel;
            set
            {
                DataContext = value;
                // The content is built once, when the view model is set; a later change of Icon or
                // Name does not reach the button.
                Content = CreateIcon(value);
            }
        }

        private static object CreateIcon(IWidgetViewModel viewModel)
        {
            // Read by reflection, so any view model with a public string Icon property works. View
            // models without one fall back to Name.
            var icon = viewModel?.GetType().GetProperty("Icon")?.GetValue(viewModel) as string;
            if (string.IsNullOrEmpty(icon) || !Uri.TryCreate(icon, UriKind.RelativeOrAbsolute, out var uri))
            {
                // No icon, or a string that is not a URI: the button shows the Name text, or
                // nothing.
                return (viewModel?.GetType().GetProperty("Name")?.GetValue(viewModel) as string) ?? string.Empty;
            }

            try
            {
                // Building the bitmap can throw for a URI it cannot load; the button then stays
                // empty.
                return new Image { Source = new BitmapImage(uri), Stretch = System.Windows.Media.Stretch.Uniform };
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
