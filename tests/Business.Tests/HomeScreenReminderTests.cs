using System;
using System.Collections.Generic;
using System.ComponentModel;
using Evvovik.Business.HomeScreen;
using Evvovik.Business.HomeScreen.Contracts;
using VelnoLin.Shell.Contracts.Settings;
using Xunit;
using ReminderEntity = Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder;

namespace Business.Tests
{
    public class HomeScreenReminderTests
    {
        /// <summary>
        /// Stands in for the reminder configuration: SaveCount records each SaveConfiguration call,
        /// and PropertyChanged ignores its subscribers.
        /// </summary>
        private sealed class ReminderListStub : IReminderConfigurationModel
        {
            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
            public List<ReminderEntity> ReminderList { get; } = new List<ReminderEntity>();
            public IContent Content => null;
            public int SaveCount { get; private set; }
            public void AddReminder(ReminderEntity reminder) => ReminderList.Add(reminder);
            public void RemoveReminder(ReminderEntity reminder) => ReminderList.Remove(reminder);
            public void SaveConfiguration() => SaveCount++;
            public void AddNeededRemindersIfNecessary() { }
        }

        [Fact]
        public void SetToDone_MovesDateOneIntervalAhead_UpdatesTheListEntryOfTheSameName_AndSaves()
        {
            var configuration = new ReminderListStub();
            var stored = new ReminderEntity { Name = "Data backup", ReminderDate = new DateTime(2020, 1, 1), IntervalInDays = 5 };
            var other = new ReminderEntity { Name = "Constancy test", ReminderDate = new DateTime(2020, 1, 1), IntervalInDays = 28 };
            configuration.ReminderList.Add(stored);
            configuration.ReminderList.Add(other);
            // A separate instance from stored with the same name, so the model has to find the
            // list entry by name and copy the fields into it, ExecutingProgram included.
            var shown = new ReminderEntity { Name = "Data backup", ReminderDate = new DateTime(2020, 1, 1), IntervalInDays = 5, ExecutingProgram = "backup.exe" };
            var model = new ReminderModel(shown, configuration, null, null, null);

            // Taken before the call, so the range on the date proves it counts from now and not
            // from the stored 2020-01-01: done now gives now plus 5 days.
            var before = DateTime.Now;
            model.SetToDone();

            Assert.InRange(model.Date, before.AddDays(5), DateTime.Now.AddDays(5));
            Assert.Equal(shown.ReminderDate, stored.ReminderDate);
            Assert.Equal("backup.exe", stored.ExecutingProgram);
            Assert.Equal(new DateTime(2020, 1, 1), other.ReminderDate);
            Assert.Equal(1, configuration.SaveCount);
        }

        [Fact]
        public void Date_WithoutReminderDate_IsDueNow()
        {
            var model = new ReminderModel(new ReminderEntity { Name = "x" }, new ReminderListStub(), null, null, null);

            // Without a stored date the reminder is due now; the one-minute margin covers the time
            // the test itself takes.
            Assert.InRange(model.Date, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }
    }
}
