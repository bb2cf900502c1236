/*
 * Code-behind for the reminder configuration view that turns validation error events from the
 * effective-period input into the view-model's Error text.
 */
using System.Windows.Controls;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Presentation.HomeScreen.Contracts;

namespace Evvovik.Presentation.HomeScreen
{
    /// <summary>
    /// ReminderConfigurationView.xaml の相互作用ロジック
    /// </summary>
    public partial class ReminderConfigurationView : IReminderConfigurationView
    {
        /// <summary>
        /// Validation の有無により、ボタン等の状態を制御する為のカウント
        /// </summary>
        private int _errorCount;

        public ReminderConfigurationView()
        {
            InitializeComponent();
        }

        public IReminderConfigurationViewModel ViewModel
        {
            get { return DataContext as IReminderConfigurationViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Each Added event stores its message and increments the count; each Removed event
        /// decrements it, and the text is cleared only at zero. For example, after two errors are
        /// added and one is removed, the count is 1 and the text stays. With no view-model set,
        /// events are ignored and not counted.
        /// </summary>
        private void HandleInputEffectivePeriodInDaysOnError(object sender, ValidationErrorEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            if (e.Action == ValidationErrorEventAction.Added)
            {
                var error = e.Error.ErrorContent.ToString();
                ViewModel.Error = error;
                _errorCount++;
            }

            if (e.Action == ValidationErrorEventAction.Removed)
            {
                _errorCount--;
                if (_errorCount <= 0)
                {
                    ViewModel.Error = string.Empty;
                }
            }
        }
    }
}
