/*
 * Lets a user edit a list of reminders held by a reminder configuration model. The Model setter
 * copies the model's reminders into an observable list, selects the first one and subscribes to
 * the model's change events. Each editable property forwards to the selected reminder, marks the
 * model content as modified and usually reruns Validate. Validate stores a summary message both in
 * the model content and in GlobalErrorString. The string indexer gives a message for each field,
 * and the add and remove commands keep the view's list and the model in step.
 */
namespace Evvovik.Presentation.HomeScreen
{
  using System;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.IO;
  using System.Linq;
  using Microsoft.Win32;
  using VelnoLin.Presentation.Common;
  using VelnoLin.Presentation.Common.Commands;
  using VelnoLin.Presentation.Common.Contracts;
  using VelnoLin.Resources.Properties;
  using VelnoLin.Tools.Extensions;
  using VelnoLin.Fundamentals.Logging.Contracts;
  using Evvovik.Business.HomeScreen.Contracts;
  using Evvovik.HomeScreen.Resources.Properties;
  using Evvovik.Presentation.HomeScreen.Contracts;
  using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder;
  using Reminder = Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder.Reminder;

  /// <summary>
  /// The view model for reminder configuration
  /// </summary>
  public class ReminderConfigurationViewModel : ViewModelBase, IReminderConfigurationViewModel
  {
    private ILogger _logger;
    private ObservableCollection<Reminder> _reminderList;

    private IOwsUICommand _addReminderCommand;
    private IOwsUICommand _removeReminderCommand;
    private IOwsUICommand _selectExecutingProgramCommand;

    private Reminder _selectedReminder;
    private bool _isEditEnabled;
    private bool _isCustomReminder;

    private IReminderConfigurationModel _model;
    private string _reminderDateText;

    private string _globalInfoString;
    private string _globalErrorString;
    private string _error;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReminderConfigurationViewModel"/> class.
    /// </summary>
    /// <param name="loggerService">The logger service instance</param>
    public ReminderConfigurationViewModel(ILoggerService loggerService)
    {
      // The logger is used here only to record exceptions raised while building default reminder
      // names.
      _logger = loggerService.GetLogger(GetType());
      _isEditEnabled = false;
      _isCustomReminder = false;
    }

    /// <summary>
    /// Gets or sets the model.
    /// </summary>
    /// <value>The model.</value>
    public IReminderConfigurationModel Model
    {
      get => _model;
      set
      {
        // Detaching from the previous model stops its change events from still rebuilding and
        // revalidating this view model.
        if (_model != null)
        {
          _model.PropertyChanged -= OnReminderModelPropertyChanged;
        }

        _model = value;
        // The value must not be null, since its reminder list is read at once; copying through the
        // ReminderList setter also selects the first reminder and refreshes every bound field.
        ReminderList = new ObservableCollection<Reminder>(_model.ReminderList);

        // From here on, any property change on the model triggers OnReminderModelPropertyChanged.
        _model.PropertyChanged += OnReminderModelPropertyChanged;
      }
    }

    public IOwsUICommand AddReminderCommand
    {
      get
      {
        if (_addReminderCommand == null)
        {
          // The command is created once on first read and then reused, so every binding sees the
          // same instance.
          _addReminderCommand = new OwsUICommand(AddReminder, CanAddReminder);
        }

        return _addReminderCommand;
      }
    }

    public IOwsUICommand SelectExecutingProgramCommand
    {
      get
      {
        if (_selectExecutingProgramCommand == null)
        {
          _selectExecutingProgramCommand = new OwsUICommand(SelectExecutingProgram, CanSelectExecutingProgram);
        }

        return _selectExecutingProgramCommand;
      }
    }

    public IOwsUICommand RemoveReminderCommand
    {
      get
      {
        if (_removeReminderCommand == null)
        {
          _removeReminderCommand = new OwsUICommand(RemoveReminder, CanRemoveReminder);
        }

        return _removeReminderCommand;
      }
    }

    public string ReminderDateText
    {
      get => _reminderDateText;
      set
      {
        // Text that names the same day as the stored date is only kept, so reformatting it neither
        // marks the model modified nor revalidates; a different valid day updates the reminder's
        // date.
        if (DateTime.TryParse(value, out var dateValue))
        {
          if (SelectedReminder.ReminderDate.HasValue &&
              SelectedReminder.ReminderDate.Value.Date == dateValue.Date)
          {
            _reminderDateText = value;
            return;
          }
          else
          {
            SelectedReminder.ReminderDate = dateValue;
            Model.Content.IsModified = true;
          }
        }

        // If the date could not be parsed, the value must be saved so that
        // the validation message for the DatePicker text can be shown.
        _reminderDateText = value;
        Model.Content.ValidationError = Validate();
        Model.Content.IsModified = true;
        RaisePropertyChanged(nameof(ReminderDateText));
      }
    }

    public bool IsCustomReminder
    {
      get => _isCustomReminder;
      private set
      {
        _isCustomReminder = value;
        RaisePropertyChanged(nameof(IsCustomReminder));
      }
    }

    public bool IsEditEnabled
    {
      get => _isEditEnabled;
      private set
      {
        _isEditEnabled = value;
        RaisePropertyChanged(nameof(IsEditEnabled));
      }
    }

    public Reminder SelectedReminder
    {
      // The getter never returns null: when no reminder is selected, it creates and keeps a blank
      // one, so the field properties below can always dereference it.
      get => _selectedReminder ?? (_selectedReminder = new Reminder());
      set
      {
        if (_selectedReminder != value)
        {
          _selectedReminder = value;
          // Editing is enabled only for a named reminder, and a reminder without a Key counts as
          // custom; CanRemoveReminder allows removal only for custom reminders.
          IsEditEnabled = _selectedReminder != null && !string.IsNullOrEmpty(_selectedReminder.Name);
          IsCustomReminder = _selectedReminder != null && string.IsNullOrEmpty(_selectedReminder.Key);

          if (_selectedReminder?.ReminderDate != null)
          {
            // The backing field is written directly, so selecting a reminder does not mark the
            // model modified or rerun validation the way the ReminderDateText setter does.
            _reminderDateText = _selectedReminder.ReminderDate.Value.ToShortDateString();
          }

          // Every field property reads through SelectedReminder, so each of them is announced so
          // that bindings refresh after the selection changes.
          RaisePropertyChanged(nameof(SelectedReminder));
          RaisePropertyChanged(nameof(Name));
          RaisePropertyChanged(nameof(IntervalInDays));
          RaisePropertyChanged(nameof(ReminderDateText));
          RaisePropertyChanged(nameof(ExecutingProgram));
          RaisePropertyChanged(nameof(AutomaticallySetToDone));
          RaisePropertyChanged(nameof(IsReminderTurnedOn));
        }
      }
    }

    public string Name
    {
      get => SelectedReminder.Name;
      set
      {
        // Returning early when the value is unchanged stops a binding write-back from marking the
        // model modified.
        if (SelectedReminder.Name == value)
        {
          return;
        }

        Model.Content.IsModified = true;
        SelectedReminder.Name = value;
        // Validation runs after the assignment because the duplicate-name check compares the new
        // name against the other reminders.
        Model.Content.ValidationError = Validate();
        RaisePropertyChanged(nameof(Name));
      }
    }

    public int IntervalInDays
    {
      get => SelectedReminder.IntervalInDays;
      set
      {
        if (SelectedReminder.IntervalInDays == value)
        {
          return;
        }

        Model.Content.IsModified = true;
        SelectedReminder.IntervalInDays = value;
        Model.Content.ValidationError = Validate();
        RaisePropertyChanged(nameof(IntervalInDays));
      }
    }

    public string ExecutingProgram
    {
      get => SelectedReminder.ExecutingProgram;
      set
      {
        if (SelectedReminder.ExecutingProgram == value)
        {
          return;
        }

        Model.Content.IsModified = true;
        SelectedReminder.ExecutingProgram = value;
        Model.Content.ValidationError = Validate();
        RaisePropertyChanged(nameof(ExecutingProgram));
      }
    }

    public bool AutomaticallySetToDone
    {
      get => SelectedReminder.AutomaticallySetToDone;
      set
      {
        if (SelectedReminder.AutomaticallySetToDone == value)
        {
          return;
        }

        // This flag is not part of Validate's rules, so only the modified state changes.
        SelectedReminder.AutomaticallySetToDone = value;
        Model.Content.IsModified = true;
        RaisePropertyChanged(nameof(AutomaticallySetToDone));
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
        RaisePropertyChanged(nameof(IsReminderTurnedOn));
      }
    }

    public ObservableCollection<Reminder> ReminderList
    {
      get => _reminderList;
      private set
      {
        _reminderList = value;
        if (_reminderList != null)
        {
          // An empty list still selects a blank reminder, so the SelectedReminder setter disables
          // editing for it.
          SelectedReminder = _reminderList.Count > 0 ? _reminderList[0] : new Reminder();
        }

        RaisePropertyChanged(nameof(ReminderList));
      }
    }

    public string GlobalErrorString
    {
      get => _globalErrorString;
      set
      {
        // Validate sets this property and then assigns its own return value to ValidationError, so
        // the model ends up holding Validate's result.
        Model.Content.ValidationError = value;
        CompareSetRaiseProperty(ref _globalErrorString, value);
      }
    }

    public string GlobalInfoString
    {
      get => _globalInfoString;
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
        // A non-empty message marks the configuration invalid and modified; an empty one clears
        // the error by revalidating the whole entity.
        if (value != string.Empty)
        {
          Model.Content.IsModified = true;
          Model.Content.ValidationError = value;
          GlobalErrorString = BasicResources.ConfigurationNotValid;
        }
        else
        {
          Model.Content.ValidationError = Validate();
        }

        RaisePropertyChanged(nameof(Error));
      }
    }

    /// <summary>
    /// Returns the message for the named field, or an empty string; within a field the checks run
    /// in order and the first failing rule wins.
    /// </summary>
    public string this[string columnName]
    {
      get
      {
        if (columnName == nameof(Name))
        {
          if (string.IsNullOrWhiteSpace(Name))
          {
            return Resources.FieldCannotBeEmpty;
          }

          // A name shared with any other reminder in the list is reported even when it is not
          // blank.
          if (IsReminderNameAlreadyExisting())
          {
            return Resources.DuplicateReminderName;
          }
        }

        if (columnName == nameof(ExecutingProgram))
        {
          // An empty program path is allowed; only a non-blank path that does not point to an
          // existing file is reported.
          if (ExecutingProgram.IsNotNullOrWhiteSpace() && !File.Exists(ExecutingProgram))
          {
            return Resources.FileDoesNotExist;
          }
        }

        if (columnName == nameof(IntervalInDays) && IntervalInDays < 0)
        {
          // Besides returning the field message, a negative interval also refreshes the
          // entity-level error on the model.
          Model.Content.ValidationError = Validate();
          return Resources.NegativeNumberNotAllowed;
        }

        if (columnName == nameof(ReminderDateText))
        {
          if (string.IsNullOrEmpty(ReminderDateText))
          {
            return Resources.FieldCannotBeEmpty;
          }

          if (!DateTime.TryParse(ReminderDateText, out var dateValue))
          {
            return Resources.WrongDateFormat;
          }

          // A parsed date that falls on DateTime.MaxValue's day is treated as invalid input.
          if (dateValue.Date == DateTime.MaxValue.Date || dateValue.Date < DateTime.MinValue)
          {
            return Resources.WrongDateFormat;
          }
        }

        return string.Empty;
      }
    }

    private void AddReminder()
    {
      // The new reminder's name comes from GetNewDefaultReminderName and its date is set to now.
      var newReminder = new Reminder
      {
        Name = GetNewDefaultReminderName(),
        ReminderDate = DateTime.Now
      };

      // Contains relies on Reminder's equality; a match only reselects it without changing the
      // model.
      if (!ReminderList.Contains(newReminder))
      {
        // The model is updated first and the view list second, and the new reminder is selected
        // before validating so Validate checks it.
        Model.AddReminder(newReminder);
        ReminderList.Add(newReminder);
        Model.Content.IsModified = true;
        SelectedReminder = newReminder;
        Model.Content.ValidationError = Validate();
        // Asks WPF to re-query CanExecute so the remove command reflects the new list and
        // selection.
        System.Windows.Input.CommandManager.InvalidateRequerySuggested();
      }
      else
      {
        SelectedReminder = newReminder;
      }
    }

    private void RemoveReminder()
    {
      if (SelectedReminder != null)
      {
        var oldReminder = SelectedReminder;
        // The reminder is removed from both the view's list and the model.
        ReminderList.Remove(oldReminder);
        Model.RemoveReminder(oldReminder);
      }

      if (ReminderList.Count > 0)
      {
        // The last remaining reminder is selected; if none remain, a blank reminder is selected
        // and editing is disabled.
        SelectedReminder = ReminderList[ReminderList.Count - 1];
      }
      else
      {
        SelectedReminder = new Reminder();
        IsEditEnabled = false;
      }

      Model.Content.IsModified = true;
      Model.Content.ValidationError = Validate();
      System.Windows.Input.CommandManager.InvalidateRequerySuggested();
    }

    private bool CanAddReminder()
    {
      return true;
    }

    private bool CanRemoveReminder()
    {
      // Only custom reminders, those without a Key, can be removed.
      return ReminderList != null && ReminderList.Any() && SelectedReminder != null && IsCustomReminder;
    }

    /// <summary>
    /// Finds the lowest unused number to append to the Undefined resource text. For existing names
    /// Undefined, Undefined2 and Undefinedx, the suffixes parse to 0, 2 and 0, so i becomes 1, then
    /// 3, and the result is Undefined3.
    /// </summary>
    private string GetNewDefaultReminderName()
    {
      var defaultName = Resources.Undefined;
      var i = 0;
      foreach (var reminder in ReminderList)
      {
        if (reminder.Name.StartsWith(defaultName))
        {
          try
          {
            var postfix = reminder.Name.Substring(defaultName.Length);
            // A suffix that fails to parse yields 0, so a name equal to the bare prefix counts as
            // number 0.
            int.TryParse(postfix, out var intPostfix);
            if (intPostfix >= i)
            {
              i = intPostfix + 1;
            }
          }
          catch (Exception exception)
          {
            _logger.Error(exception);
          }
        }
      }

      return defaultName + i;
    }

    /// <summary>
    /// Returns the entity-level error, or an empty string, and sets GlobalErrorString to match as a
    /// side effect.
    /// </summary>
    private string Validate()
    {
      var isDateValue = DateTime.TryParse(ReminderDateText, out var dateValue);
      // A program path that is set but points to no existing file fails first, before the other
      // rules are checked.
      if (SelectedReminder.ExecutingProgram.IsNotNullOrEmpty() && !File.Exists(SelectedReminder.ExecutingProgram))
      {
        GlobalErrorString = BasicResources.ConfigurationNotValid;
        return Resources.EntityLevelValidationError;
      }

      // The date is judged by the entered text, not by the reminder's stored date, so unparsable
      // text fails here even if ReminderDate still holds a value.
      if (SelectedReminder != null && !string.IsNullOrWhiteSpace(SelectedReminder.Name) &&
          !IsReminderNameAlreadyExisting() && !string.IsNullOrEmpty(ReminderDateText) && isDateValue &&
          IntervalInDays >= 0)
      {
        GlobalErrorString = string.Empty;
        return string.Empty;
      }

      GlobalErrorString = BasicResources.ConfigurationNotValid;
      return Resources.EntityLevelValidationError;
    }

    private void OnReminderModelPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
    {
      // Only a ReminderList change rebuilds the local list, which also resets the selection to the
      // first reminder; every other change just revalidates and marks the model modified.
      if (eventArgs.PropertyName.Equals(nameof(Model.ReminderList)))
      {
        ReminderList = new ObservableCollection<Reminder>(_model.ReminderList);
      }

      _model.Content.ValidationError = Validate();
      _model.Content.IsModified = true;
      System.Windows.Input.CommandManager.InvalidateRequerySuggested();
    }

    private void SelectExecutingProgram()
    {
      var dialog = new OpenFileDialog
      {
        DefaultExt = ".*", Filter = Evvovik.Sidexis.Common.Resources.Properties.Resources.FileSelection_AllFiles + "|*.*"
      };

      if (dialog.ShowDialog() is true)
      {
        var filePath = dialog.FileName;
        // Assigning through the property revalidates the path and notifies the view.
        ExecutingProgram = filePath;
        Model.Content.IsModified = true;
      }
    }

    private bool CanSelectExecutingProgram()
    {
      return true;
    }

    private bool IsReminderNameAlreadyExisting()
    {
      var selectedCloned = SelectedReminder;
      // Excludes the selected reminder itself, then checks whether any other reminder has a name
      // equal to it under string.Equals, which compares case-sensitively.
      return new System.Collections.Generic.List<Reminder>(ReminderList).Where(
        reminder => reminder != selectedCloned).ToList().Where(reminder => reminder.Name.Equals(SelectedReminder.Name)).Count() > 0;
    }
  }
}
