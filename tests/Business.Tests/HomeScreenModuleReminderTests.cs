using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Evvovik.HomeScreen;
using Evvovik.HomeScreen.Reminder;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.UserIdleStateDetector;
using VelnoLin.Business.Model.Contracts.Workflow;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Notifications.Dto.V1.Reminder;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Events;
using Xunit;
using HomeScreenTexts = Evvovik.HomeScreen.Resources.Properties.Resources;

namespace Business.Tests
{
    /// <summary>
    /// The home screen module's shared reminder list (part 088): the standard reminders it keeps in the global
    /// configuration, saving with notification of the other workstations, and marking a reminder done.
    /// </summary>
    public class HomeScreenModuleReminderTests
    {
        [Fact]
        public void AddNeededReminders_AddsTheThreeStandardRemindersOnceAndStoresOnlyWhenSomethingChanged()
        {
            var configuration = new FakeConfiguration<ReminderConfiguration>();
            var model = CreateModel(configuration, new RecordingSendingManager(), new List<Reminder>());

            model.AddNeededRemindersIfNecessary();

            Assert.Equal(new[] { "DataBackup", "ConstancyTest", "MonitorConstancy" }, model.ReminderList.Select(reminder => reminder.Key));
            var constancyTest = model.ReminderList.Single(reminder => reminder.Key == "ConstancyTest");
            Assert.Equal(28, constancyTest.IntervalInDays);
            Assert.True(constancyTest.IsSidexisRestartRequired);
            Assert.Equal(1, configuration.StoreCount);

            model.AddNeededRemindersIfNecessary();

            Assert.Equal(3, model.ReminderList.Count);
            Assert.Equal(1, configuration.StoreCount);
        }

        [Fact]
        public void AddNeededReminders_RenamesStandardRemindersAndForcesRestartForTheConstancyTest()
        {
            var configuration = new FakeConfiguration<ReminderConfiguration>();
            var reminders = new List<Reminder>
            {
                new Reminder { Key = "DataBackup", Name = "old name" },
                new Reminder { Key = "ConstancyTest", Name = HomeScreenTexts.ConstancyTest, IsSidexisRestartRequired = false },
                new Reminder { Key = "MonitorConstancy", Name = HomeScreenTexts.MonitorConstancy },
                new Reminder { Name = "user reminder" }
            };
            var model = CreateModel(configuration, new RecordingSendingManager(), reminders);

            model.AddNeededRemindersIfNecessary();

            Assert.Equal(4, model.ReminderList.Count);
            Assert.Equal(HomeScreenTexts.DataBackup, reminders[0].Name);
            Assert.True(reminders[1].IsSidexisRestartRequired);
            Assert.Equal("user reminder", reminders[3].Name);
            Assert.Equal(1, configuration.StoreCount);
        }

        [Fact]
        public void SaveConfiguration_StoresTheListAndTellsAllInstances()
        {
            var configuration = new FakeConfiguration<ReminderConfiguration>();
            var sender = new RecordingSendingManager();
            var reminders = new List<Reminder> { new Reminder { Name = "Backup tapes" } };
            var model = CreateModel(configuration, sender, reminders);

            model.SaveConfiguration();

            Assert.Same(reminders, configuration.Stored.ReminderCollection);
            var notification = Assert.IsType<ReminderUpdatedNotification>(Assert.Single(sender.Requests).Notification);
            Assert.Equal(NotificationScope.GlobalInstanceGuid, notification.ClientGuid);
        }

        [Fact]
        public void SetToDone_MovesTheDateByTheIntervalFromNowAndCopiesItOntoTheStoredEntriesOfThatName()
        {
            var configuration = new FakeConfiguration<ReminderConfiguration>();
            var stored = new Reminder { Name = "Check sensor", IntervalInDays = 7, ReminderDate = new DateTime(2020, 1, 1) };
            var other = new Reminder { Name = "Other", IntervalInDays = 3, ReminderDate = new DateTime(2020, 1, 1) };
            var model = CreateModel(configuration, new RecordingSendingManager(), new List<Reminder> { stored, other });
            var shown = new Reminder { Name = "Check sensor", IntervalInDays = 7, ReminderDate = new DateTime(2020, 1, 1) };
            var reminderModel = new ReminderModel(shown, model, null, null, null);

            var before = DateTime.Now;
            reminderModel.SetToDone();

            Assert.InRange(stored.ReminderDate.Value, before.AddDays(7), DateTime.Now.AddDays(7));
            Assert.Equal(new DateTime(2020, 1, 1), other.ReminderDate);
            Assert.Equal(1, configuration.StoreCount);
        }

        [Fact]
        public void HomeScreenViewModel_TwoWorkspaceChangesInTheHomePhase_ReloadOnceWhenTheUserComesBack()
        {
            var aggregator = new OwsEventAggregator();
            var loads = 0;
            var orderManager = ProxyFake<IOrderManager>.Create(("GetOrdersForFrontend", _ => { loads++; return new IOrderModel[0]; }));
            var phase = ProxyFake<IWorkflowPhaseIndicator>.Create(("GetActiveWorkflowPhase", _ => MainWorkflowPhases.HOME_PHASE));
            var viewModel = new HomeScreenViewModel(null, aggregator, orderManager, null, null, null, null, null, null, null, null, phase);
            aggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().Publish(null);
            aggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().Publish(null);
            loads = 0;

            aggregator.GetEvent<UserIdleStateChangedEvent>().Publish(new UserIdleStateChangedEventArgs(UserIdleDetectionState.Inactive, UserIdleDetectionState.Active));

            Assert.Equal(1, loads);
            viewModel.Dispose();
        }

        /// <summary>
        /// The model's constructor also registers its settings page (a view of the shell); the model is made
        /// without it and given the collaborators and list the constructor would have set.
        /// </summary>
        private static ReminderConfigurationModel CreateModel(FakeConfiguration<ReminderConfiguration> configuration, RecordingSendingManager sender, List<Reminder> reminders)
        {
            var model = (ReminderConfigurationModel)FormatterServices.GetUninitializedObject(typeof(ReminderConfigurationModel));
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(ReminderConfigurationModel).GetField("_owsConfiguration", flags).SetValue(model, configuration);
            typeof(ReminderConfigurationModel).GetField("_notificationSendingManager", flags).SetValue(model, sender);
            typeof(ReminderConfigurationModel).GetField("reminderList", flags).SetValue(model, reminders);
            return model;
        }
    }
}
