using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.Toolbar;

namespace VelnoLin.Shell.Widgets
{
    /// <summary>
    /// Shows the widget views of a toolbar side by side.
    /// </summary>
    public class ToolbarView : UserControl, IToolbarView
    {
        public ToolbarView()
        {
            var items = new ItemsControl
            {
                ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)))
            };
            items.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(IToolbarViewModel.WidgetViews)));
            Content = items;
            SetBinding(VisibilityProperty, new Binding(nameof(IToolbarViewModel.IsVisible)) { Converter = new BooleanToVisibilityConverter() });
        }

        public IToolbarViewModel ViewModel
        {
            get => DataContext as IToolbarViewModel;
            set => DataContext = value;
        }

        /// <summary>
        /// The user manager of the toolbar's user, for state the toolbar keeps per user (e.g. which
        /// of its accordion panels are open); set by whoever builds the view.
        /// </summary>
        public IUserManager UserManager { get; set; }

        /// <summary>
        /// The configuration store the toolbar keeps such state in; set by whoever builds the view.
        /// </summary>
        public IOwsCategorizedConfiguration OwsCategorizedConfiguration { get; set; }
    }
}
