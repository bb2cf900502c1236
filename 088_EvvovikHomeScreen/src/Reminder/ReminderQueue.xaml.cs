/*
 * Code-behind for the reminder queue grid: a double-click on a text cell runs the external program
 * of the reminder in the current row.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Evvovik.HomeScreen.Reminder
{
    /// <summary>
    /// Interaction logic for ReminderQueue.xaml
    /// </summary>
    public partial class ReminderQueue
    {
        public ReminderQueue()
        {
            InitializeComponent();
        }

        public HomeScreenViewModel HomeScreenViewModel => (HomeScreenViewModel)DataContext;

        private void GridMouseDoubleClick(object sender, MouseButtonEventArgs eventArgs)
        {

            // Only double-clicks that land directly on a TextBlock count, so clicks on empty grid
            // space are ignored.
            if (eventArgs.MouseDevice.DirectlyOver is not TextBlock)
                return;

            if (sender is not DataGrid grid)
                return;

            if (grid.CurrentItem is not ReminderViewModel reminder)
                return;

            reminder.ExecuteExternalProgram();


        }
    }
}
