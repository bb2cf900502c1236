using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Evvovik.Sidexis.Presentation.Common.Contracts.ProgressMessages;

namespace Evvovik.Sidexis.Presentation.Common.ProgressMessages
{
    /// <summary>
    /// Overlay over the application's content that lists the running operations of its view model (description
    /// and progress of each, newest last) on a dimmed background; it takes the input while shown.
    /// </summary>
    public class ProgressOverlayView : UserControl, IProgressOverlayView
    {
        public ProgressOverlayView()
        {
            // The item template is built in code: per progress entry a panel with the description,
            // the long description as its tooltip, over a thin bar.
            var item = new FrameworkElementFactory(typeof(StackPanel));
            item.SetValue(MarginProperty, new Thickness(0, 4, 0, 4));
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("Description"));
            text.SetBinding(ToolTipProperty, new Binding("LongDescription"));
            item.AppendChild(text);
            var bar = new FrameworkElementFactory(typeof(ProgressBar));
            // The bar spans 0 to 100, so ProgressValue is taken as a percentage; for example, 25
            // fills a quarter of the bar.
            bar.SetValue(ProgressBar.MinimumProperty, 0.0);
            bar.SetValue(ProgressBar.MaximumProperty, 100.0);
            bar.SetValue(HeightProperty, 6.0);
            // ProgressBar.Value binds two-way by default; OneWay keeps the bar from writing back
            // into the view model.
            bar.SetBinding(ProgressBar.ValueProperty, new Binding("ProgressValue") { Mode = BindingMode.OneWay });
            item.AppendChild(bar);

            var list = new ItemsControl
            {
                MinWidth = 300,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                ItemTemplate = new DataTemplate { VisualTree = item }
            };
            // The binding resolves against DataContext, which the ViewModel property sets.
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(IProgressMessagesViewModel.CurrentProgresses)));

            // Alpha 0x80 is 128 of 255, about half opacity over black. A non-null background also
            // makes the whole area hit-testable, which is how the overlay takes the input.
            Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0));
            Content = list;
        }

        public IProgressMessagesViewModel ViewModel
        {
            // Null when DataContext holds anything other than a progress messages view model.
            get => DataContext as IProgressMessagesViewModel;
            set => DataContext = value;
        }
    }
}
