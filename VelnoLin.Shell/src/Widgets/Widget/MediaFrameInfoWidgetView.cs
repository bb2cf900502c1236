using System.Windows.Controls;
using System.Windows.Data;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets.Widget
{
    /// <summary>
    /// Shows the title of the media frame of a <see cref="MediaFrameInfoWidget"/>.
    /// </summary>
    public class MediaFrameInfoWidgetView : ContentControl, IWidgetView
    {
        public MediaFrameInfoWidgetView()
        {
            // Both bindings read Title from DataContext, which the ViewModel setter sets. The
            // tooltip shows the full title when the text is cut with an ellipsis.
            var text = new TextBlock { TextTrimming = System.Windows.TextTrimming.CharacterEllipsis };
            text.SetBinding(TextBlock.TextProperty, new Binding("Title"));
            text.SetBinding(ToolTipProperty, new Binding("Title"));
            Content = text;
        }

        public IWidgetViewModel ViewModel
        {
            // Null when DataContext holds anything other than an IWidgetViewModel.
            get => DataContext as IWidgetViewModel;
            set => DataContext = value;
        }
    }
}
