using System;
using System.Windows.Controls;
using VelnoLin.Fundamentals.UI.Controls;

namespace Evvovik.HomeScreen.Reminder
{
    /// <summary>
    /// Interaction logic for ReminderConfigurationView.xaml
    /// </summary>
    public partial class ReminderConfigurationView : UserControl
    {
        /// <summary>
        /// Counts the validation errors currently active on the interval box, raised one at a time
        /// through Validation.Error.
        /// </summary>
        private int _errorCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReminderConfigurationView"/> class.
        /// </summary>
        /// <param name="viewModel">The viewmodel binding with the configurationView data.</param>
        public ReminderConfigurationView(ReminderConfigurationViewModel viewModel)
        {
            InitializeComponent();

            // The error handler reads the view model back from DataContext, so it has to be this
            // instance.
            DataContext = viewModel;
        }

        /// <summary>
        ///  Handles the Validation Error event for the InputEffectivePeriodInDays TextBox control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Information about the error event.</param>
        private void HandleInputEffectivePeriodInDaysOnError(object sender, ValidationErrorEventArgs e)
        {
            var viewModel = DataContext as ReminderConfigurationViewModel;

            // Added keeps the newest message and returns early, so the later message always
            // replaces an earlier one.
            if (e.Action == ValidationErrorEventAction.Added)
            {
                viewModel.Error = e.Error.ErrorContent.ToString();
                _errorCount++;
                return;
            }
            else if (e.Action == ValidationErrorEventAction.Removed)
            {
                // Removing one error can leave others still active, so the message is cleared only
                // once the count returns to zero.
                _errorCount--;
            }

            if (_errorCount > 0)
            {
                return;
            }

            viewModel.Error = string.Empty;
        }
    }
}
