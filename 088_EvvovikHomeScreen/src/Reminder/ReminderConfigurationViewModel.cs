/*
 * Presents a model's reminder list for editing and validation, exposing the selected reminder's
 * fields as bindable properties with lazily built add, remove and program-picker commands. Setting
 * Model copies its list into an observable collection and subscribes to its change events.
 * Assigning that collection selects its first item, which refreshes every field binding. Each
 * field setter writes through to the selected reminder, marks the model content modified and
 * reruns Validate. Validate writes its verdict into Model.Content.ValidationError and
 * GlobalErrorString, while the indexer gives per-field messages; so Model must be set before any
 * field is edited.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder;
using HomeScreenResources = Evvovik.HomeScreen.Resources.Properties.Resources;

namespace Evvovik.HomeScreen.Reminder
{
    public class ReminderConfigurationViewModel : ViewModelBase, IDataErrorInfo
    {
        private readonly ILogger _logger;

        /// <summary>
        /// A separate collection built from the model's list, so view additions and removals must
        /// be mirrored on the model by hand, as AddReminder and RemoveReminder do.
        /// </summary>
        private ObservableCollection<Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder> _reminderList;
        private IOwsUICommand _addReminderCommand;
        private IOwsUICommand _removeReminderCommand;
        private IOwsUICommand _selectExecutingProgramCommand;
        private Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder _selectedReminder;
        private bool _isEditEnabled;
        private bool _isCustomReminder;
        private ReminderConfigurationModel _model;
        /// <summary>
        /// Raw text typed by the user, kept apart from the reminder's date so that unparsable input
        /// can stay visible and be reported as an error.
        /// </summary>
        private string _reminderDateText;
        private string _globalInfoString;
        private string _globalErrorString;
        private string _error;

        public ReminderConfigurationViewModel(ILoggerService loggerService)
        {
            // The logger is used only when building a default reminder name fails.
            _logger = loggerService.GetLogger(GetType());
            _isEditEnabled = false;
            _isCustomReminder = false;
        }

        public ReminderConfigurationModel Model
        {
            get => _model;
            // The value is dereferenced without a check, so it must not be null.
            set
            {
                if (_model != null)
                {
                    // Detaching from the old model keeps its later changes from revalidating or
                    // marking this view's content.
                    _model.PropertyChanged -= OnReminderModelPropertyChanged;
                }

                _model = value;

                // Assigning ReminderList also selects its first reminder, or a blank one if it is
                // empty.
                ReminderList = new ObservableCollection<Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder>(_model.ReminderList);

                _model.PropertyChanged += OnReminderModelPropertyChanged;
            }
        }

        public IOwsUICommand AddReminderCommand
        {
            // Each command is created on first access and reused afterwards.
            get { return _addReminderCommand ?? (_addReminderCommand = new OwsUICommand(AddReminder, CanAddReminder)); }
        }

        public IOwsUICommand SelectExecutingProgramCommand
        {
            get { return _selectExecutingProgramCommand ?? (_selectExecutingProgramCommand = new OwsUICommand(SelectExecutingProgram, CanSelectExecutingProgram)); }
        }

        public IOwsUICommand RemoveReminderCommand
        {
            get { return _removeReminderCommand ?? (_removeReminderCommand = new OwsUICommand(RemoveReminder, CanRemoveReminder)); }
        }

        public string ReminderDateText
        {
            get => _reminderDateText;
            // If the text parses to the same calendar day the reminder already has, only the text
            // is stored and validation rerun, with no modified flag and no change notification.
            // Otherwise a parsed date is written to the reminder, and unparsable text is still
            // stored so validation can report it.
            set
            {
                if (DateTime.TryParse(value, out DateTime date))
                {
                    // Only the date part is compared, so a time of day in the text does not count
                    // as a change.
                    if (SelectedReminder.ReminderDate.HasValue && SelectedReminder.ReminderDate.Value.Date == date.Date)
                    {
                        _reminderDateText = value;
                        Model.Content.ValidationError = Validate();
                        return;
                    }

                    SelectedReminder.ReminderDate = date;
                    Model.Content.IsModified = true;
                }

                _reminderDateText = value;
                Model.Content.ValidationError = Validate();
                Model.Content.IsModified = true;

                RaisePropertyChanged();
            }
        }

        public bool IsCustomReminder
        {
            get { return _isCustomReminder; }
            private set
            {
                _isCustomReminder = value;
                RaisePropertyChanged(nameof(IsCustomReminder));
            }
        }

        public bool IsEditEnabled
        {
            get { return _isEditEnabled; }
            private set
            {
                _isEditEnabled = value;
                RaisePropertyChanged();
            }
        }

        public Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder SelectedReminder
        {
            // The getter creates a blank reminder when none is selected, so the field properties
            // below never dereference null.
            get { return _selectedReminder ?? (_selectedReminder = new Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder()); }
            set
            {
                if (_selectedReminder == value)
                {
                    return;
                }

                _selectedReminder = value;
                // Editing is enabled only for a reminder that has a name; custom reminders are
                // those without a Key.
                IsEditEnabled = _selectedReminder != null && !string.IsNullOrEmpty(_selectedReminder.Name);
                IsCustomReminder = _selectedReminder != null && string.IsNullOrEmpty(_selectedReminder.Key);
                // When the new reminder has no date, the previous date text is kept.
                if (_selectedReminder?.ReminderDate is DateTime date)
                {
                    _reminderDateText = date.ToShortDateString();
                }
                RaisePropertyChanged();
                // Every field property reads through SelectedReminder, so each one is announced to
                // refresh its binding.
                RaisePropertyChanged("Name");
                RaisePropertyChanged("IntervalInDays");
                RaisePropertyChanged("ReminderDateText");
                RaisePropertyChanged("ExecutingProgram");
                RaisePropertyChanged("AutomaticallySetToDone");
                RaisePropertyChanged("IsReminderTurnedOn");
            }
        }

        public string Name
        {
            get { return SelectedReminder.Name; }
            set
            {
                if (SelectedReminder.Name == value)
                {
                    return;
                }

                // Each setter below returns early when the value is unchanged, so rebinding the
                // same value leaves the modified flag alone.
                Model.Content.IsModified = true;
                SelectedReminder.Name = value;
                Model.Content.ValidationError = Validate();

                RaisePropertyChanged();
            }
        }

        public int IntervalInDays
        {
            get { return SelectedReminder.IntervalInDays; }
            set
            {
                if (SelectedReminder.IntervalInDays == value)
                {
                    return;
                }

                Model.Content.IsModified = true;
                SelectedReminder.IntervalInDays = value;
                Model.Content.ValidationError = Validate();

                RaisePropertyChanged();
            }
        }

        public string ExecutingProgram
        {
            get { return SelectedReminder.ExecutingProgram; }
            set
            {
                if (SelectedReminder.ExecutingProgram == value)
                {
                    return;
                }

                Model.Content.IsModified = true;
                // A change of program also alters the tooltip text, so that property is announced
                // too.
                SelectedReminder.ExecutingProgram = value;
                Model.Content.ValidationError = Validate();

                RaisePropertyChanged();
                RaisePropertyChanged($"{nameof(AutomaticallySetToDoneTooltip)}");
            }
        }

        public bool AutomaticallySetToDone
        {
            get { return SelectedReminder.AutomaticallySetToDone; }
            set
            {
                if (SelectedReminder.AutomaticallySetToDone == value)
                {
                    return;
                }

                // These two flags only mark the content modified; they play no part in validation.
                SelectedReminder.AutomaticallySetToDone = value;
                Model.Content.IsModified = true;

                RaisePropertyChanged();
            }
        }

        public bool IsReminderTurnedOn
        {
            get => SelectedReminder.IsReminderTurnedOn;

            set
            {
                if (SelectedReminder.IsReminderTurnedOn == value)
                {
                    return;
                }

                SelectedReminder.IsReminderTurnedOn = value;
                Model.Content.IsModified = true;

                RaisePropertyChanged();
            }
        }


        public ObservableCollection<Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder> ReminderList
        {
            get => _reminderList;
            private set
            {
                _reminderList = value;
                if (_reminderList != null)
                {
                    // An empty list yields a fresh blank reminder rather than a null selection.
                    SelectedReminder = _reminderList.Count > 0 ? _reminderList[0] : new Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder();
                }

                RaisePropertyChanged(nameof(ReminderList));
            }
        }

        public string GlobalErrorString
        {
            get => _globalErrorString;
            set
            {
                // The model's validation error is overwritten on every assignment, even when the
                // string itself is unchanged.
                Model.Content.ValidationError = value;
                CompareSetRaiseProperty(ref _globalErrorString, value, nameof(GlobalErrorString));
            }
        }

        public string GlobalInfoString
        {
            get { return _globalInfoString; }
            set
            {
                _globalInfoString = value;
                RaisePropertyChanged(nameof(GlobalInfoString));
            }
        }

        public string Error
        {
            get => _error;
            set
            {
                _error = value;
                // Any value that is not exactly string.Empty, null included, is treated as an
                // error and marks the content modified; an empty value falls back to a full
                // Validate run.
                if (value != string.Empty)
                {
                    Model.Content.IsModified = true;
                    Model.Content.ValidationError = value;
                    GlobalErrorString = VelnoLin.Resources.Properties.BasicResources.ConfigurationNotValid;
                }
                else
                {
                    Model.Content.ValidationError = Validate();
                }
                RaisePropertyChanged(nameof(Error));
            }
        }

        public string AutomaticallySetToDoneTooltip
        {
            get
            {
                // Gives an explanation only while no program path is set.
                if (ExecutingProgram.IsNullOrWhiteSpace())
                {
                    return HomeScreenResources.ToolTip_OptionOnlyAvailableIfProgramSelected;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Per-field validation for IDataErrorInfo; a field with no rule, or one that passes,
        /// yields string.Empty.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName is "Name")
                {
                    if (string.IsNullOrWhiteSpace(Name))
                    {
                        return HomeScreenResources.FieldCannotBeEmpty;
                    }

                    if (IsReminderNameAlreadyExisting())
                    {
                        return HomeScreenResources.DuplicateReminderName;
                    }
                }

                if (columnName is "ReminderDateText")
                {
                    if (string.IsNullOrEmpty(ReminderDateText))
                    {
                        return HomeScreenResources.FieldCannotBeEmpty;
                    }

                    if (!(DateTime.TryParse(ReminderDateText, out var date)))
                    {
                        return HomeScreenResources.WrongDateFormat;
                    }

                    // A date on the last day DateTime can hold is rejected as a wrong format.
                    if (date.Date == DateTime.MaxValue.Date)
                    {
                        return HomeScreenResources.WrongDateFormat;
                    }

                    if (date.Date < DateTime.MinValue.Date)
                    {
                        return HomeScreenResources.WrongDateFormat;
                    }
                }

                if (columnName is "IntervalInDays")
                {
                    if (IntervalInDays < 0)
                    {
                        // A negative interval also pushes the entity-level error into the model
                        // here, besides returning the field message.
                        Model.Content.ValidationError = Validate();
                        return HomeScreenResources.NegativeNumberNotAllowed;
                    }
                }

                // An empty path is allowed; only a given path has to name an existing file.
                if (columnName == "ExecutingProgram" && ExecutingProgram.IsNotNullOrWhiteSpace())
                {
                    if (!System.IO.File.Exists(ExecutingProgram))
                    {
                        return HomeScreenResources.FileDoesNotExist;
                    }
                }

                return string.Empty;
            }
        }

        private void AddReminder()
        {
            // The new reminder gets a unique default name and today's date, and has no Key, so it
            // counts as custom and can be removed.
            var newReminder = new Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder();
            newReminder.Name = GetNewDefaultReminderName();
            newReminder.ReminderDate = DateTime.Now;

            // If the list already reports holding an equal reminder, that reminder is only
            // selected, not added again.
            if (ReminderList.Contains(newReminder))
            {
                SelectedReminder = newReminder;
                return;
            }

            // The reminder goes into both the model and the view collection, which are separate
            // lists.
            Model.AddReminder(newReminder);
            ReminderList.Add(newReminder);
            Model.Content.IsModified = true;
            SelectedReminder = newReminder;

            Model.Content.ValidationError = Validate();
            // Asks WPF to requery CanExecute, so the remove command reflects the new selection.
            CommandManager.InvalidateRequerySuggested();
        }

        private void RemoveReminder()
        {
            if (SelectedReminder == null)
            {
                return;
            }

            // The selection is captured first because changing SelectedReminder below would
            // replace it.
            var removedReminder = SelectedReminder;

            ReminderList.Remove(removedReminder);
            Model.RemoveReminder(removedReminder);
            if (ReminderList.Count > 0)
            {
                // After a removal the last remaining reminder is selected; with none left a blank
                // reminder is shown and editing is turned off.
                SelectedReminder = ReminderList[ReminderList.Count - 1];
            }
            else
            {
                SelectedReminder = new Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder();
                IsEditEnabled = false;
            }
            Model.Content.IsModified = true;
            Model.Content.ValidationError = Validate();
            CommandManager.InvalidateRequerySuggested();
        }

        private bool CanAddReminder()
        {
            return true;
        }

        private bool CanRemoveReminder()
        {
            // Only custom reminders, those without a Key, can be removed, and only when the list
            // holds at least one item.
            if (ReminderList == null || ReminderList.Any() == false || SelectedReminder == null)
            {
                return false;
            }

            return IsCustomReminder;
        }

        /// <summary>
        /// Returns the default prefix followed by one more than the highest number found after that
        /// prefix in existing names. With names prefix0 and prefix3 the result is prefix4; a name
        /// equal to the bare prefix parses as 0, giving prefix1 when nothing higher exists; with no
        /// matching names it is prefix0.
        /// </summary>
        private string GetNewDefaultReminderName()
        {
            var reminderName = HomeScreenResources.Undefined;
            var uniqueID = 0;

            foreach (var reminder in ReminderList)
            {
                if (reminder.Name.StartsWith(reminderName))
                {
                    var suffix = reminder.Name.Substring(reminderName.Length);

                    try
                    {
                        // TryParse sets number to 0 on failure, so a non-numeric suffix counts as
                        // 0.
                        int.TryParse(suffix, out int number);
                        if (number >= uniqueID)
                        {
                            uniqueID = number + 1;
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e);
                    }
                }
            }

            return reminderName + uniqueID;
        }

        /// <summary>
        /// Performs a data validation as per <see cref="IDataErrorInfo.Error" />.
        /// </summary>
        /// <returns>
        /// If <value>string.Empty</value>, the entity is to be interpreted as whole as "without logical errors".
        /// </returns>
        private string Validate()
        {
            // Only whether the text parses matters here; the stricter date checks are in the
            // indexer.
            var isDateValid = DateTime.TryParse(ReminderDateText, out _);

            if (SelectedReminder.ExecutingProgram.IsNotNullOrEmpty())
            {
                if (System.IO.File.Exists(SelectedReminder.ExecutingProgram) == false)
                {
                    GlobalErrorString = VelnoLin.Resources.Properties.BasicResources.ConfigurationNotValid;
                    return HomeScreenResources.EntityLevelValidationError;
                }
            }

            if (SelectedReminder.Name.IsNullOrWhiteSpace() || IsReminderNameAlreadyExisting()
                || string.IsNullOrEmpty(ReminderDateText) || isDateValid == false)
            {
                GlobalErrorString = VelnoLin.Resources.Properties.BasicResources.ConfigurationNotValid;
                return HomeScreenResources.EntityLevelValidationError;
            }

            if (IntervalInDays < 0)
            {
                GlobalErrorString = VelnoLin.Resources.Properties.BasicResources.ConfigurationNotValid;
                return HomeScreenResources.EntityLevelValidationError;
            }

            GlobalErrorString = string.Empty;

            return string.Empty;
        }

        private void OnReminderModelPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // A new list from the model rebuilds the view collection, which resets the selection
            // to its first reminder.
            if (eventArgs.PropertyName.Equals(nameof(Model.ReminderList)))
            {
                ReminderList = new ObservableCollection<Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder>(_model.ReminderList);
            }

            // Any model property change, not only a list change, revalidates and marks the content
            // modified.
            _model.Content.ValidationError = Validate();
            _model.Content.IsModified = true;
            CommandManager.InvalidateRequerySuggested();
        }

        private void SelectExecutingProgram()
        {
            var dialog = new OpenFileDialog();
            dialog.DefaultExt = ".*";
            // The filter pairs a localized label with a pattern for all files, so any file can be
            // chosen.
            dialog.Filter = Evvovik.Sidexis.Common.Resources.Properties.Resources.FileSelection_AllFiles + "|*.*";

            var result = dialog.ShowDialog();
            if (result == true)
            {
                // Going through the ExecutingProgram setter revalidates the path and refreshes the
                // tooltip.
                ExecutingProgram = dialog.FileName;
                Model.Content.IsModified = true;
            }
        }

        private bool CanSelectExecutingProgram()
        {
            return true;
        }

        private bool IsReminderNameAlreadyExisting()
        {
            // Other reminders are matched by reference, so the selected one is skipped; name
            // equality is exact and case-sensitive.
            return ReminderList.ToList().Where(r => r != SelectedReminder).Where(r => r.Name.Equals(SelectedReminder.Name)).ToList().Count() > 0;
        }
    }
}
