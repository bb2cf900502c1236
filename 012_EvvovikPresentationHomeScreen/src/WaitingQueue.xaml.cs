/*
 * Code-behind for the waiting-queue grid of orders, whose DataContext is the home screen view
 * model. A double-click on a row's text accepts that order if a device can process it. Touch-down
 * events record the timestamp of the previous touch.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Evvovik.Presentation.HomeScreen.Contracts;

namespace Evvovik.Presentation.HomeScreen
{
    public partial class WaitingQueue : UserControl
    {
        private int _firstTouchTimestamp;

        public WaitingQueue()
        {
            InitializeComponent();
        }

        public IHomeScreenViewModel HomeScreenViewModel
        {
            get { return (IHomeScreenViewModel)DataContext; }
        }

        private void GridMouseDoubleClick(object sender, MouseButtonEventArgs eventArgs)
        {
            // Only double-clicks landing directly on a TextBlock count, so clicks on other parts
            // of the grid are ignored.
            if (!(eventArgs.MouseDevice.DirectlyOver is TextBlock))
            {
                return;
            }

            var dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            var orderViewModel = dataGrid.CurrentItem as IOrderViewModel;
            if (orderViewModel == null)
            {
                return;
            }

            // Orders that no device can process are left unaccepted.
            if (!orderViewModel.CanBeProcessedByADevice)
            {
                return;
            }

            orderViewModel.AcceptOrder();
        }

        private void GridTouchDown(object sender, System.Windows.Input.TouchEventArgs eventArgs)
        {
            // Zero means no touch has been seen yet; the first touch seeds the stored value, so
            // its delta is 0.
            if (_firstTouchTimestamp == 0)
            {
                _firstTouchTimestamp = eventArgs.Timestamp;
            }
            int deltaTime = eventArgs.Timestamp - _firstTouchTimestamp;
            _firstTouchTimestamp = eventArgs.Timestamp;
        }
    }
}
