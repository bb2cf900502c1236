using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Evvovik.HomeScreen
{
    /// <summary>
    /// Provides data context for main ViewModel
    /// </summary>
    public partial class WaitingQueue : UserControl
    {
        private int _firstTouchTimestamp;

        /// <summary>
        /// Constructor
        /// </summary>
        public WaitingQueue()
        {
            InitializeComponent();

            var currentApp = Application.Current;
            var mainWindow = currentApp?.MainWindow;
            // A weak subscription keeps the longer-lived main window from holding this control
            // alive. If no main window exists yet at construction, minimizing never collapses the
            // list.
            if (mainWindow != null)
                WeakEventManager<Window, EventArgs>.AddHandler(mainWindow, nameof(mainWindow.StateChanged),
                    HandleStateChanged);
        }

        /// <summary>
        /// Access to strong typed data context
        /// </summary>
        public HomeScreenViewModel HomeScreenViewModel
        {
            // Throws InvalidCastException if DataContext is another type; a null DataContext
            // returns null.
            get { return (HomeScreenViewModel)DataContext; }
        }

        /// <summary>
        ///     eventhandler for grid double click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void GridMouseDoubleClick(object sender, MouseButtonEventArgs eventArgs)
        {
            // Only double-clicks that land on cell text start an order. Clicks on headers,
            // scrollbars or empty grid space are ignored.
            if (!(eventArgs.MouseDevice.DirectlyOver is TextBlock))
                return;

            var grid = sender as DataGrid;
            var orderViewModel = grid?.CurrentItem as OrderViewModel;
            // CurrentItem is the row the click selected. Orders that no device can process are
            // left alone.
            if (orderViewModel is { CanBeProcessedByADevice: true }) orderViewModel.AcceptOrder();
        }

        /// <summary>
        ///     eventhandler for grid touch down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void GridTouchDown(object sender, TouchEventArgs eventArgs)
        {
            if (_firstTouchTimestamp == 0)
            {
                _firstTouchTimestamp = eventArgs.Timestamp;
            }
            else
            {
                _firstTouchTimestamp = eventArgs.Timestamp;
            }
        }

        /// <summary>
        /// collapses the order list if the main window is minimized
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void HandleStateChanged(object sender, EventArgs eventArgs)
        {
            var app = Application.Current;
            var mainWindow = app?.MainWindow;
            if (mainWindow == null) return;
            // Only minimizing collapses the list; restoring the window does not expand it again.
            if (mainWindow.WindowState != WindowState.Minimized) return;
            // The as-cast skips a missing or foreign DataContext instead of throwing, unlike the
            // typed property.
            var homeScreenViewModel = DataContext as HomeScreenViewModel;
            if (homeScreenViewModel != null)
                homeScreenViewModel.IsOrderListExpanded = false;
        }
    }
}
