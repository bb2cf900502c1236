/*
 * Mutable record of a timed dialog's outcome: whether the timer was enabled, an identifier for the
 * dialog, and the chosen option, which is a single Option despite the plural property name.
 */
namespace VelnoLin.Fundamentals.UI.Controls.Dialog
{
    public class TimedDialogResult
    {
        private bool isTimerEnabled;
        private string dialogId;
        private Option selectedOption;

        public bool IsTimerEnabled
        {
            get => isTimerEnabled;
            set => isTimerEnabled = value;
        }

        public string DialogId
        {
            get => dialogId;
            set => dialogId = value;
        }

        public Option SelectedOptions
        {
            get => selectedOption;
            set => selectedOption = value;
        }
    }
}
