using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder;

namespace Evvovik.Business.HomeScreen.Contracts
{
    /// <summary>
    /// The reminder list, its settings page and its persistence.
    /// </summary>
    public interface IReminderConfigurationModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The reminders; replaced on every load.
        /// </summary>
        List<Reminder> ReminderList { get; }

        /// <summary>
        /// The content of the reminder settings category.
        /// </summary>
        IContent Content { get; }

        void AddReminder(Reminder reminder);

        void RemoveReminder(Reminder reminder);

        /// <summary>
        /// Stores the reminder list and informs the other clients.
        /// </summary>
        void SaveConfiguration();

        /// <summary>
        /// Makes sure the built-in reminders exist.
        /// </summary>
        void AddNeededRemindersIfNecessary();
    }
}
