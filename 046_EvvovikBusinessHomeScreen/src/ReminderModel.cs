/*
 * Wraps one stored reminder so it can be displayed, marked done or used to launch its program.
 * Marking it done moves the due date forward by the interval, copies the values into matching
 * entries of the configuration model's list and saves that list. Launching a program that requires
 * a restart first asks for confirmation and checks that the application can close. It then starts
 * the program, runs an optional callback and closes the application.
 */
using Evvovik.Business.HomeScreen.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using SidexisResources = Evvovik.Sidexis.Common.Resources.Properties.Resources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Fundamentals.UI.Controls.Dialog;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using ReminderEntity = Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder;
using Option = VelnoLin.Fundamentals.UI.Controls.Dialog.Option;

namespace Evvovik.Business.HomeScreen
{
    public class ReminderModel : IReminderModel
    {
        private readonly ReminderEntity _reminder;
        private readonly IReminderConfigurationModel _reminderConfigurationModel;
        private readonly IDialogService _dialogService;
        private CloseApplicationWorkflow _closeApplicationWorkflow;
        private IOwsEventAggregator _eventAggregator;

        public ReminderModel(ReminderEntity reminder, IReminderConfigurationModel reminderConfigurationModel, IDialogService dialogService, CloseApplicationWorkflow closeApplicationWorkflow, IOwsEventAggregator eventAggregator)
        {
            _reminder = reminder;
            _reminderConfigurationModel = reminderConfigurationModel;
            _dialogService = dialogService;
            _closeApplicationWorkflow = closeApplicationWorkflow;
            _eventAggregator = eventAggregator;
        }

        public bool IsSidexisRestartRequired => _reminder.IsSidexisRestartRequired;

        public string Name => _reminder.Name;

        public DateTime? LastExecutionDate
        {
            get => _reminder.LastExecutionDate;
            set => _reminder.LastExecutionDate = value;
        }

        public DateTime Date
        {
            // A reminder without a date reads as due now; the setter always stores a concrete
            // date.
            get => _reminder.ReminderDate ?? DateTime.Now;
            set => _reminder.ReminderDate = value;
        }

        public int Interval => _reminder.IntervalInDays;

        public string ExecutingProgram => _reminder.ExecutingProgram;

        public bool AutomaticallySetToDone => _reminder.AutomaticallySetToDone;

        /// <summary>
        /// With an interval of 28, marking done sets the date 28 days ahead. An interval of 0 makes
        /// the reminder due again immediately.
        /// </summary>
        public void SetToDone()
        {
            Date = DateTime.Now.AddDays(Interval);

            // Entries are matched by Name, not Key. Every entry with that name receives this
            // reminder's values before the whole list is saved.
            foreach (var r in _reminderConfigurationModel.ReminderList)
            {
                if (r.Name == Name)
                {
                    r.ReminderDate = _reminder.ReminderDate;
                    r.AutomaticallySetToDone = _reminder.AutomaticallySetToDone;
                    r.IntervalInDays = _reminder.IntervalInDays;
                    r.ExecutingProgram = _reminder.ExecutingProgram;
                    r.IsReminderTurnedOn = _reminder.IsReminderTurnedOn;
                    r.Key = _reminder.Key;
                    r.LastExecutionDate = _reminder.LastExecutionDate;
                }
            }
            _reminderConfigurationModel.SaveConfiguration();
        }

        public void ExecuteExternalProgram(Action postAction = null)
        {
            // A blank program path makes the call do nothing, and postAction is skipped too.
            if (ExecutingProgram.IsNullOrWhiteSpace())
                return;

            if (IsSidexisRestartRequired)
            {
                var continueOption = new Option(string.Format(SidexisResources.RestartRequiredContinueOption, Name));
                var cancelOption = new Option(SidexisResources.Label_Cancel);
                var options = new OptionsDialogData(ApplicationInfo.Product, string.Format(SidexisResources.RestartRequiredMessage, Name), new List<Option> {continueOption, cancelOption});

                // Only the cancel option stops here; any other dialog result proceeds.
                if (_dialogService.ShowOptionsDialog(options) == cancelOption)
                    return;

                // The close check runs before the program starts, so on this path nothing is
                // launched when the application could not be shut down afterwards.
                if (!_closeApplicationWorkflow.CanExecute)
                {
                    _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage("Cannot close."));
                    return;
                }
            }

            // Started with an empty argument string. postAction runs after the start and before
            // any application shutdown.
            Process.Start(ExecutingProgram, string.Empty);
            postAction?.Invoke();

            if (IsSidexisRestartRequired)
                _closeApplicationWorkflow.ExecuteIfPossible();
        }
    }
}
