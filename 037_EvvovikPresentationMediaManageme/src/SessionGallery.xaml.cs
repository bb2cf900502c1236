/*
 * A dockable view lists sessions and restores a session when its item is double-clicked, using the
 * view model's command. Setting ViewModel also makes it the DataContext, so the XAML bindings
 * follow it. The view stays visible in fullscreen mode, disables vertical scrolling, takes its
 * title from resources and exposes the configuration given to its constructor.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Evvovik.MediaManagement.Resources.Properties;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Exceptions;

namespace Evvovik.Presentation.MediaManagement
{
    /// <summary>
    /// Interaction logic for SessionGallery.xaml
    /// </summary>
    public partial class SessionGallery : DockAbleView, ISessionGallery
    {
        private ISessionGalleryViewModel _viewModel;
        private readonly IOwsCategorizedConfiguration _categorizedConfiguration;

        public SessionGallery(IOwsCategorizedConfiguration categorizedConfiguration)
        {
            _categorizedConfiguration = categorizedConfiguration;
            InitializeComponent();
        }

        public override bool RemainVisibleInFullscreenMode => true;
        public override ScrollBarVisibility VerticalScrollBarVisibility => ScrollBarVisibility.Disabled;

        public override string ViewTitle => Evvovik.MediaManagement.Resources.Properties.Resources.SessionGalleryDockTitle;

        /// <summary>
        /// Reading PreviewUri always throws, so callers cannot get a preview for this view.
        /// </summary>
        public override System.Uri PreviewUri => throw new OwsNotSupportedException("PreviewUri is not supported");

        public ISessionGalleryViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
                DataContext = value;
            }
        }

        protected override IOwsCategorizedConfiguration CategorizedConfiguration => _categorizedConfiguration;

        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Looks for the ListBoxItem around the clicked element within lbxSession. When there
            // is none, the double-click is ignored.
            var listBoxItem = (e.OriginalSource as System.Windows.FrameworkElement).TryFindParent<ListBoxItem>(lbxSession);

            if (listBoxItem == null)
            {
                return;
            }

            // The command acts on the current selection rather than on the clicked element. It
            // runs only when a view model is set and the command accepts that item.
            if (ViewModel == null || !ViewModel.RestoreSessionCommand.CanExecute(lbxSession.SelectedItem))
            {
                return;
            }

            ViewModel.RestoreSessionCommand.Execute(lbxSession.SelectedItem);
        }
    }
}
