using System;

namespace Evvovik.Business.HomeScreen.Contracts
{
    /// <summary>
    /// One reminder, for display, for marking it done and for launching its program.
    /// </summary>
    public interface IReminderModel
    {
        bool IsSidexisRestartRequired { get; }

        string Name { get; }

        DateTime? LastExecutionDate { get; set; }

        /// <summary>
        /// The date the reminder is due.
        /// </summary>
        DateTime Date { get; set; }

        /// <summary>
        /// The interval in days.
        /// </summary>
        int Interval { get; }

        string ExecutingProgram { get; }

        bool AutomaticallySetToDone { get; }

        /// <summary>
        /// Moves the due date one interval ahead and saves the reminders.
        /// </summary>
        void SetToDone();

        /// <summary>
        /// Starts the reminder's program, then runs <paramref name="postAction"/>.
        /// </summary>
        void ExecuteExternalProgram(Action postAction = null);
    }
}
