/*
 * Builds WPF controls for API callers. One is a slider with an icon whose optional settings fall
 * back to the control's own values. The other is an icon button whose activation runs a given
 * action.
 */
using VelnoLin.Fundamentals.UI.Controls.PotiButton;
using VelnoLin.Shell.Widgets.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using Evvovik.Api.Common.V2.Shell;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Evvovik.Api.Common.V2.Internal.Shell
{
    internal class ControlFactory : IControlFactory
    {

        public UIElement CreatePoti(string text, Uri iconUri, Action<double> onValueChanged, bool? showPercentage, double? defaultValue, double? minimum, double? maximum, double? smallChange, double? largeChange, string tooltip = null)
        {
            var poti = new PotiSlider
            {
                Text = text,
                IconBrush = new ImageBrush(new BitmapImage(iconUri))
            };

            // A null argument keeps the value the new PotiSlider already has, so a caller passes
            // only the settings it wants to change.
            poti.ShowPercentage = showPercentage ?? poti.ShowPercentage;
            poti.DefaultValue = defaultValue ?? poti.DefaultValue;
            // The initial value is the given default, or the slider's own default when none is
            // given. It is assigned before Minimum and Maximum are applied.
            poti.Value = defaultValue ?? poti.DefaultValue;
            poti.Minimum = minimum ?? poti.Minimum;
            poti.Maximum = maximum ?? poti.Maximum;
            poti.SmallChange = smallChange ?? poti.SmallChange;
            poti.LargeChange = largeChange ?? poti.LargeChange;
            // Without a tooltip, the label text doubles as the tooltip.
            poti.ToolTip = tooltip ?? text;

            // The handler reads poti.Value at the time of the event and ignores the event
            // arguments.
            poti.ValueChanged += (s, e) =>
            {
                onValueChanged(poti.Value);
            };

            return poti;
        }

        public UIElement CreateIconButton(Uri iconUri, Action onClick)
        {
            // The action is wired into the widget model's command and also into the view's Click
            // event; only the AbsolutePath of the icon URI is used.
            var widgetView = new ButtonWidgetView
            {
                ViewModel = new CommandWidgetViewModel<object>(new WrappingIconWidgetModel(onClick), new CommandWidgetVisualizationInfo { Icon = iconUri.AbsolutePath })
            };
            widgetView.Click += (s, e) =>
            {
                onClick();
            };
            return widgetView;
        }
    }
}
