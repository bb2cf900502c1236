/*
 * Wraps one reminder configuration entry and exposes its settings to the home screen. SetToDone
 * moves the due date forward by the interval, copies the wrapped entry's values onto every
 * configuration entry with the same name, and then saves the configuration. ExecuteExternalProgram
 * starts the configured program. When the reminder requires a restart, it first asks the user
 * through an options dialog and checks that the close workflow can run; after starting the program
 * it invokes the caller's action and closes the application.
 */
using System;
using System.Diagnostics;
using System.Linq;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Fundamentals.UI.Controls.Dialog;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using SidexisResources = Evvovik.Sidexis.Common.Resources.Properties.Resources;
using Option = VelnoLin.Fundamentals.UI.Controls.Dialog.Option;

namespace Evvovik.HomeScreen.Reminder;

public class ReminderModel
{
    private readonly Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder _reminder;
    private readonly ReminderConfigurationModel _reminderConfigurationModel;
    private readonly IDialogService _dialogService;
    private readonly CloseApplicationWorkflow _closeApplicationWorkflow;
    private readonly IOwsEventAggregator _eventAggregator;

    public ReminderModel(Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder reminder, ReminderConfigurationModel reminderConfigurationModel, IDialogService dialogService, CloseApplicationWorkflow closeApplicationWorkflow, IOwsEventAggregator eventAggregator)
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
        // When no reminder date is stored, the current time is returned, so an unset reminder
        // reads as due now; the setter always stores a value.
        get => _reminder.ReminderDate ?? DateTime.Now;
        set => _reminder.ReminderDate = value;
    }

    public int Interval => _reminder.IntervalInDays;

    public string ExecutingProgram => _reminder.ExecutingProgram;

    public bool AutomaticallySetToDone => _reminder.AutomaticallySetToDone;

    public void SetToDone()
    {
        // Reschedules from now rather than from the old date: with an interval of 7 days, marking
        // the reminder done today puts the date one week ahead.
        Date = DateTime.Now.AddDays(Interval);

        // Matches by name, so every entry with that name receives the wrapped reminder's full
        // state before the single save below persists it.
        var reminders = _reminderConfigurationModel.ReminderList.Where(reminder => reminder.Name == Name);

        foreach (var reminder in reminders)
        {
            reminder.ReminderDate = _reminder.ReminderDate;
            reminder.AutomaticallySetToDone = _reminder.AutomaticallySetToDone;
            reminder.IntervalInDays = _reminder.IntervalInDays;
            reminder.ExecutingProgram = _reminder.ExecutingProgram;
            reminder.IsReminderTurnedOn = _reminder.IsReminderTurnedOn;
            reminder.Key = _reminder.Key;
            reminder.LastExecutionDate = _reminder.LastExecutionDate;
        }

        _reminderConfigurationModel.SaveConfiguration();
    }

    public void ExecuteExternalProgram(Action? postAction = null)
    {
        // Without a program path nothing happens, and postAction is not invoked either.
        if (string.IsNullOrWhiteSpace(ExecutingProgram))
            return;

        if (IsSidexisRestartRequired)
        {
            var cancelOption = new Option(SidexisResources.Label_Cancel, new Uri("pack://application:,,,/VelnoLin.Fundamentals.UI.Controls;component/Resources/Icons/IconClose.png"), false, true);
            var proceedOption = new Option(string.Format(SidexisResources.RestartRequiredContinueOption, Name), new Uri("pack://application:,,,/VelnoLin.Fundamentals.UI.Controls;component/Resources/Icons/IconApply_active.png"), true, false);

            var dialogData = new OptionsDialogData(ApplicationInfo.Product, string.Format(SidexisResources.RestartRequiredMessage, Name), new[] { proceedOption, cancelOption });

            var selectedOption = _dialogService.ShowOptionsDialog(dialogData);

            // The result is compared by reference with the cancel option, so any other result
            // continues.
            if (selectedOption == cancelOption)
                return;

            // If the application cannot be closed, a message is published and the program is not
            // started, so no restart is left half done.
            if (!_closeApplicationWorkflow.CanExecute)
            {
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage("Cannot close.", null, false));
                return;
            }
        }

        // Runs before postAction and before closing, so the program is already running when the
        // application shuts down.
        Process.Start(ExecutingProgram, string.Empty);

        postAction?.Invoke();

        if (IsSidexisRestartRequired)
            _closeApplicationWorkflow.ExecuteIfPossible(null);
    }
}
