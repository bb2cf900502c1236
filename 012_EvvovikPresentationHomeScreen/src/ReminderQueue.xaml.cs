namespace Evvovik.Presentation.HomeScreen
{
  using System.Windows.Controls;
  using System.Windows.Input;
  using Evvovik.Presentation.HomeScreen.Contracts;

  /// <summary>
  /// Interaction logic for ReminderQueue.xaml
  /// </summary>
  public partial class ReminderQueue
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ReminderQueue"/> class.
    /// </summary>
    public ReminderQueue()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Gets the casted data context for easier access from XAML.
    /// </summary>
    public IHomeScreenViewModel HomeScreenViewModel => (IHomeScreenViewModel)this.DataContext;

    /// <summary>
    /// Grids the mouse double click.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="eventArgs">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
    private void GridMouseDoubleClick(object sender, MouseButtonEventArgs eventArgs)
    {
      // Only double-clicks on cell text start the program; clicks on headers, scroll bars or empty
      // space are ignored.
      if (!(eventArgs.MouseDevice.DirectlyOver is TextBlock))
      {
        return;
      }

      if (!(sender is DataGrid dataGrid))
      {
        return;
      }

      // Uses the grid's current item, which is set by the click on the row.
      if (!(dataGrid.CurrentItem is IReminderViewModel reminderViewModel))
      {
        return;
      }

      reminderViewModel.ExecuteExternalProgram();
    }
  }
}
