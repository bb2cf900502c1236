/*
 * Holds the reminder list kept in global configuration and exposes it as a settings page.
 * Construction adds a reminder category to the general settings section, with content that builds
 * the view on demand and saves or reloads through this model, and then loads the list once.
 * Callers edit ReminderList directly or through AddReminder and RemoveReminder. Nothing is
 * persisted until SaveConfiguration runs, which also broadcasts an update notification.
 * AddNeededRemindersIfNecessary tops the list up with three fixed reminders identified by key.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Types;
using Evvovik.Business.HomeScreen.Contracts;
using Evvovik.Presentation.HomeScreen.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Resources = VelnoLin.Resources.Properties.BasicResources;
using HomeScreenResources = Evvovik.HomeScreen.Resources.Properties.Resources;

namespace Evvovik.Business.HomeScreen
{
    public sealed class ReminderConfigurationModel : NotifyPropertyChangedBase, IReminderConfigurationModel
    {
        /// <summary>
        /// Category id for the settings page. The three keys below identify the built-in reminders
        /// in the stored list.
        /// </summary>
        private const string SETTINGS_CATEGORY = "ReminderCategory";
        private const String DATA_BACKUP_KEY = "DataBackup";
        private const String CONSTANCY_TEST_KEY = "ConstancyTest";
        private const String MONITOR_CONSTANCY_KEY = "MonitorConstancy";

        private readonly IOwsCategorizedConfiguration _owsConfiguration;
        private readonly INotificationSender _notificationSender;

        public ReminderConfigurationModel(INotificationSender notificationSender, IOwsCategorizedConfiguration owsConfiguration, ILayoutManager layoutManager, ISettingsManager settingsManager)
        {
            _notificationSender = notificationSender;
            _owsConfiguration = owsConfiguration;

            var workspace = settingsManager.CreateSection("UiWorkspaceSelect_General", Resources.GeneralSettings,
                Resources.GeneralSettings, new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconSettings.png"), 1);

            // The view factory and the save and load callbacks are handed to the settings
            // framework. Both callbacks ignore their settings argument.
            var content = new Content(() => CreateLayoutableView(layoutManager), settings => SaveConfiguration(), settings => LoadConfiguration());
            workspace.AddCategory(SETTINGS_CATEGORY, HomeScreenResources.Reminder, 1000, null, content);
            Content = content;
            // Loading here means ReminderList is non-null once construction succeeds, which
            // AddReminder and AddNeededRemindersIfNecessary depend on.
            LoadConfiguration();
        }

        /// <summary>
        /// Replaced as a whole on each load, so a reference held to an earlier list stops
        /// reflecting the configuration after a reload.
        /// </summary>
        public List<Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder> ReminderList { get; private set; }

        public IContent Content { get; }

        /// <summary>
        /// Name and program path are trimmed, so " Backup " is stored as "Backup". Null values stay
        /// null, and duplicates are not checked.
        /// </summary>
        public void AddReminder(Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder reminder)
        {
            reminder.Name = reminder.Name?.Trim();
            reminder.ExecutingProgram = reminder.ExecutingProgram?.Trim();
            ReminderList.Add(reminder);
        }

        public void RemoveReminder(Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder reminder)
        {
            // Removes the first element that List considers equal to the argument.
            ReminderList.Remove(reminder);
        }

        /// <summary>
        /// Stores the current list as the whole global reminder configuration. It then informs
        /// listeners that reminders changed, tagging the notification with this sender's client id.
        /// </summary>
        public void SaveConfiguration()
        {
            var configObject = new ReminderConfiguration
            {
                ReminderCollection = ReminderList
            };
            _owsConfiguration.StoreGlobalConfigurationFor(configObject);

            _notificationSender.Inform(new ReminderUpdatedNotification(_notificationSender.ClientGuid));
        }

        /// <summary>
        /// Ensures the data backup, constancy test and monitor constancy reminders exist and carry
        /// their current resource names. The list is stored only when an entry was added or
        /// corrected, and unlike SaveConfiguration no update notification is sent.
        /// </summary>
        public void AddNeededRemindersIfNecessary()
        {
            Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder dataBackupReminder = null;
            Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder constancyTestReminder = null;
            Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder monitorConstancyReminder = null;

            var changed = false;

            // Entries with a null or empty key match nothing. If two entries share a key, the
            // later one in the list is the one checked and corrected.
            foreach (var reminder in ReminderList)
            {
                if (!string.IsNullOrEmpty(reminder.Key) && reminder.Key == DATA_BACKUP_KEY)
                    dataBackupReminder = reminder;

                if (!string.IsNullOrEmpty(reminder.Key) && reminder.Key == CONSTANCY_TEST_KEY)
                    constancyTestReminder = reminder;

                if (!string.IsNullOrEmpty(reminder.Key) && reminder.Key == MONITOR_CONSTANCY_KEY)
                    monitorConstancyReminder = reminder;
            }

            if (dataBackupReminder == null)
            {
                // New built-in reminders are due at once, because their date is set to now.
                var newDataBackupReminder = new Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder
                {
                    Key = DATA_BACKUP_KEY,
                    Name = HomeScreenResources.DataBackup,
                    ReminderDate = DateTime.Now
                };
                ReminderList.Add(newDataBackupReminder);
                changed = true;
            }
            else
            {
                // Names are reset to the resource text, so a name edited in settings or stored
                // under another culture is overwritten at the next start-up.
                if (dataBackupReminder.Name != HomeScreenResources.DataBackup)
                {
                    dataBackupReminder.Name = HomeScreenResources.DataBackup;
                    changed = true;
                }
            }

            if (constancyTestReminder == null)
            {
                // The constancy test repeats every 28 days: marking it done through
                // ReminderModel.SetToDone sets its next date 28 days from that moment.
                var newConstancyTestReminder = new Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder
                {
                    Key = CONSTANCY_TEST_KEY,
                    Name = HomeScreenResources.ConstancyTest,
                    ReminderDate = DateTime.Now,
                    IntervalInDays = 28,
                    IsSidexisRestartRequired = true
                };
                ReminderList.Add(newConstancyTestReminder);
                changed = true;
            }
            else
            {
                if (constancyTestReminder.Name != HomeScreenResources.ConstancyTest)
                {
                    constancyTestReminder.Name = HomeScreenResources.ConstancyTest;
                    changed = true;
                }

                // The restart requirement is switched back on for an existing constancy test even
                // if a user turned it off, and this counts as a change.
                if (!constancyTestReminder.IsSidexisRestartRequired)
                {
                    constancyTestReminder.IsSidexisRestartRequired = true;
                    changed = true;
                }
            }

            if (monitorConstancyReminder == null)
            {
                var newMonitorConstancyReminder = new Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder
                {
                    Key = MONITOR_CONSTANCY_KEY,
                    Name = HomeScreenResources.MonitorConstancy,
                    ReminderDate = DateTime.Now,
                };
                ReminderList.Add(newMonitorConstancyReminder);
                changed = true;
            }
            else
            {
                if (monitorConstancyReminder.Name != HomeScreenResources.MonitorConstancy)
                {
                    monitorConstancyReminder.Name = HomeScreenResources.MonitorConstancy;
                    changed = true;
                }
            }

            if (changed)
            {
                var configObject = new ReminderConfiguration
                {
                    ReminderCollection = ReminderList
                };
                _owsConfiguration.StoreGlobalConfigurationFor(configObject);
            }
        }

        /// <summary>
        /// Invoked through the settings content's factory delegate. Each call creates a new
        /// layoutable view bound to this model and returns only its View object.
        /// </summary>
        private object CreateLayoutableView(ILayoutManager layoutManager)
        {
            var layoutableView = layoutManager.CreateLayoutableView<IReminderConfigurationView, IReminderConfigurationViewModel, IReminderConfigurationModel>(ContextCategory.HomeScreen, this);
            layoutableView.RegisterContextHelp(Help.HelpFilename, HomeScreenResources.HelpTitle);
            return layoutableView.View;
        }

        private void LoadConfiguration()
        {
            var reminderFromDb = _owsConfiguration.LoadGlobalConfigurationFor<ReminderConfiguration>();
            // A stored configuration without a collection yields an empty list rather than null.
            ReminderList = reminderFromDb.ReminderCollection ?? new List<Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder>();
            // Raised so bound views pick up the replaced list.
            RaisePropertyChanged("ReminderList");
        }
    }
}
