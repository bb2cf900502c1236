/*
 * Keeps the global list of reminders, loads it from the categorized configuration and registers a
 * settings category whose view edits that list in place. The constructor builds the settings
 * content with a view factory and save and load callbacks, registers it under the general section,
 * and then loads, so ReminderList is set before any other member runs. SaveConfiguration writes
 * the whole list back and publishes an update notification scoped to the global instance.
 * AddNeededRemindersIfNecessary makes sure three keyed reminders exist with their resource names,
 * and it stores the list only when it changed something.
 */
namespace Evvovik.HomeScreen.Reminder
{
    using VelnoLin.Business.Model.Contracts.Configuration;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Services.Notifications.Contract;
    using VelnoLin.Shell.Contracts.Settings;
    using VelnoLin.Tools.Types;
    using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder;
    using System.Collections.Generic;
    using System.Threading;

    public sealed class ReminderConfigurationModel : NotifyPropertyChangedBase
    {
        private readonly IOwsCategorizedConfiguration _owsConfiguration;

        private readonly INotificationSendingManager _notificationSendingManager;
        /// <summary>
        /// Backs ReminderList and is replaced, not cleared, by each load, so code holding the old
        /// list must read the property again after a load.
        /// </summary>
        private List<Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder> reminderList;

        public ReminderConfigurationModel(IOwsCategorizedConfiguration owsConfiguration, ILoggerService loggerService, ISettingsManager settingsManager, INotificationSendingManager notificationSendingManager)
        {
            _owsConfiguration = owsConfiguration;
            _notificationSendingManager = notificationSendingManager;

            // The view factory builds a new view and view model on each call and hands them this
            // model; the two callbacks route the settings shell's save and load requests to
            // SaveConfiguration and LoadConfiguration.
            var settings = new VelnoLin.Shell.Settings.Content(
                () => new ReminderConfigurationView(
                    new ReminderConfigurationViewModel(loggerService)
                    {
                        Model = this
                    }),
                content => this.SaveConfiguration(),
                content => this.LoadConfiguration(),
                null);

            // Settings Bereich erstellen
            settingsManager
                .CreateSection("UiWorkspaceSelect_General", VelnoLin.Resources.Properties.BasicResources.GeneralSettings, VelnoLin.Resources.Properties.BasicResources.GeneralSettings, new System.Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconSettings.png"), 1)
                .AddCategory("ReminderCategory", Evvovik.HomeScreen.Resources.Properties.Resources.Reminder, 1000, null, settings, null, false);

            // Exposes the same content instance that was registered with the settings manager.
            this.Content = settings;

            // Loading here guarantees a non-null ReminderList for AddReminder, RemoveReminder and
            // AddNeededRemindersIfNecessary.
            this.LoadConfiguration();
        }

        public List<Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder> ReminderList { get => reminderList; private set => reminderList = value; }

        public IContent Content { get; }

        public void AddReminder(Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder reminder)
        {
            // Trimming skips null values through the null-conditional, so a null Name stays null
            // while " Backup " becomes "Backup".
            ReminderList.Add(reminder);

            reminder.Name = reminder.Name?.Trim();
            reminder.ExecutingProgram = reminder.ExecutingProgram?.Trim();
        }

        public void RemoveReminder(Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder reminder)
        {
            // List removal drops only the first entry equal to the argument and leaves the list
            // unchanged when there is no match.
            ReminderList.Remove(reminder);
        }

        public void SaveConfiguration()
        {
            // The full current list is persisted, not a set of changes, so removals and edits made
            // through the view are saved together.
            var storableReminderConfiguration = new ReminderConfiguration
            {
                ReminderCollection = ReminderList
            };

            _owsConfiguration.StoreGlobalConfigurationFor(storableReminderConfiguration);

            var notification = new VelnoLin.Data.Notifications.Dto.V1.Reminder.ReminderUpdatedNotification { ClientGuid = VelnoLin.Services.Notifications.Contract.NotificationScope.GlobalInstanceGuid };
            // The returned task is not awaited, so SaveConfiguration returns without waiting for
            // the publish to finish.
            _notificationSendingManager.PublishNotificationAsync(new VelnoLin.Services.Notifications.Contract.PublishUseCaseNotificationRequest(notification), default(CancellationToken));
        }

        public void AddNeededRemindersIfNecessary()
        {
            Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder dataBackupReminder = null;
            Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder constancyTestReminder = null;
            Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder monitorConstancyReminder = null;
            bool configurationChanged = false;

            // Entries with an empty or null key are ignored; if several entries share a key, the
            // last one wins because each match overwrites the local.
            foreach (var reminder in ReminderList)
            {
                if (string.IsNullOrEmpty(reminder.Key))
                {
                    continue;
                }

                if (reminder.Key == "DataBackup")
                {
                    dataBackupReminder = reminder;
                }

                if (reminder.Key == "ConstancyTest")
                {
                    constancyTestReminder = reminder;
                }

                if (reminder.Key == "MonitorConstancy")
                {
                    monitorConstancyReminder = reminder;
                }
            }

            // A missing backup reminder is created due now with no interval set; an existing one
            // keeps its date and only has its name forced to the resource text.
            if (dataBackupReminder == null)
            {
                var newDataBackupReminder = new Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder();

                newDataBackupReminder.Key = "DataBackup";
                newDataBackupReminder.Name = Resources.Properties.Resources.DataBackup;
                newDataBackupReminder.ReminderDate = System.DateTime.Now;

                ReminderList.Add(newDataBackupReminder);
                configurationChanged = true;
            }
            else if (dataBackupReminder.Name != Resources.Properties.Resources.DataBackup)
            {
                dataBackupReminder.Name = Resources.Properties.Resources.DataBackup;
                configurationChanged = true;
            }

            if (constancyTestReminder == null)
            {
                var newConstancyTestReminder = new Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder();

                newConstancyTestReminder.Key = "ConstancyTest";
                newConstancyTestReminder.Name = Resources.Properties.Resources.ConstancyTest;
                newConstancyTestReminder.ReminderDate = System.DateTime.Now;
                // The 28-day interval applies only on creation; an existing constancy test keeps
                // its own interval, but its restart flag is always forced to true.
                newConstancyTestReminder.IntervalInDays = 28;
                newConstancyTestReminder.IsSidexisRestartRequired = true;

                ReminderList.Add(newConstancyTestReminder);
                configurationChanged = true;
            }
            else
            {
                if (constancyTestReminder.Name != Resources.Properties.Resources.ConstancyTest)
                {
                    constancyTestReminder.Name = Resources.Properties.Resources.ConstancyTest;
                    configurationChanged = true;
                }

                if (!constancyTestReminder.IsSidexisRestartRequired)
                {
                    constancyTestReminder.IsSidexisRestartRequired = true;
                    configurationChanged = true;
                }
            }

            // Same pattern as the backup reminder: create it due now if it is absent, otherwise
            // only correct its name.
            if (monitorConstancyReminder == null)
            {
                var newMonitorConstancyReminder = new Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder();

                newMonitorConstancyReminder.Key = "MonitorConstancy";
                newMonitorConstancyReminder.Name = Resources.Properties.Resources.MonitorConstancy;
                newMonitorConstancyReminder.ReminderDate = System.DateTime.Now;

                ReminderList.Add(newMonitorConstancyReminder);
                configurationChanged = true;
            }
            else if (monitorConstancyReminder.Name != Resources.Properties.Resources.MonitorConstancy)
            {
                monitorConstancyReminder.Name = Resources.Properties.Resources.MonitorConstancy;
                configurationChanged = true;
            }

            // For example, when all three keys are present with matching names and the restart
            // flag already set, nothing is written.
            if (!configurationChanged)
            {
                return;
            }

            var storableReminderConfiguration = new ReminderConfiguration
            {
                ReminderCollection = ReminderList
            };

            _owsConfiguration.StoreGlobalConfigurationFor(storableReminderConfiguration);
        }

        private void LoadConfiguration()
        {
            // The stored configuration is read fresh on each call, so unsaved edits to the current
            // list are discarded.
            var reminderConfiguration = _owsConfiguration.LoadGlobalConfigurationFor<ReminderConfiguration>();

            // A null stored collection becomes an empty list, so later Add and Remove calls never
            // hit null.
            this.ReminderList = reminderConfiguration.ReminderCollection ?? new List<Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder>();
            // The private setter raises no change event itself, so bound views are notified here
            // after each load.
            this.RaisePropertyChanged(nameof(this.ReminderList));
        }
    }
}
