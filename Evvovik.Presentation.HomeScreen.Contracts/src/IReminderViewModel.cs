using System;

namespace Evvovik.Presentation.HomeScreen.Contracts
{
    /// <summary>
    /// One reminder in the home screen's reminder queue; reminders sort by their date.
    /// </summary>
    public interface IReminderViewModel : IComparable<IReminderViewModel>
    {
        /// <summary>
        /// The reminder's date as shown.
        /// </summary>
        string Date { get; }

        /// <summary>
        /// Starts the program the reminder names.
        /// </summary>
        void ExecuteExternalProgram();
    }
}
