using System;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;

using Evvovik.Exposure.Client.ViewModels;
using Evvovik.Exposure.Client.Views;

using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Exposure.Client.Views
{
    /// <summary>
    ///   Interaction logic for ProgramView.xaml.
    /// </summary>
    public partial class ProgramView : UserControl, IPreferredSettings, IInteropView
    {
        /// <summary>
        /// Holds the view model that supplies the embedded view on first load.
        /// </summary>
        private readonly ProgramViewModel _viewModel;

        #region Constructors

        /// <summary>Ctor.</summary>
        public ProgramView(ProgramViewModel programViewModel)
        {
            InitializeComponent();
            DataContext = programViewModel;
            // The view model is also kept in a field, so the Loaded handler can reach it even if
            // the DataContext is replaced.
            _viewModel = programViewModel;
        }

        #endregion
        #region freezing/locking

        // To speed-up start-up performance, the content's constructor and
        // initialization should be executed within the main thread, without
        // any involvement of tasks and/or other parallelization mechanisms.
        // Here, we utilize events to respond to the main layout overview's
        // having been created and made ready for the user's interaction...

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // Lazy-load contained UI elements for faster start-up...
            _preparedContentPresenter.Content = _viewModel.EmbeddedView;

            // To let the main layout overview render eventually before
            // anything else happens, the grid is collapsed by a task
            // assigned to the idle-priority queue of the application's
            // main dispatcher...
            Dispatcher.BeginInvoke(new Action(() => _grid.Visibility = Visibility.Collapsed),
                                   System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        #endregion
        #region IPreferredSettings implementation

        /// <summary>Gets the category that is preferred for this view.</summary>
        public string PreferredCategory()
        {
            // The category name is matched as a string by the settings consumer, so renaming it
            // breaks that lookup.
            return "UiWorkspaceSelect_Exposure";
        }

        #endregion
        #region IInteropView implementation

        /// <summary>Shows all elements required for user interaction.</summary>
        public void ViewInteropElements()
        {
            // Content stays null until the view is first loaded, so before that this does nothing
            // and the request is not replayed later.
            if (_preparedContentPresenter.Content is IInteropView embeddedView)
                embeddedView.ViewInteropElements();
        }

        /// <summary>Hides all elements required for user interaction.</summary>
        public void HideInteropElements()
        {
            // Hiding is forwarded only when the embedded content implements IInteropView; any
            // other content is left as it is.
            if (_preparedContentPresenter.Content is IInteropView embeddedView)
                embeddedView.HideInteropElements();
        }

        #endregion
    }
}
