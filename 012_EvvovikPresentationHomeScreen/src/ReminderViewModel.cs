namespace Evvovik.Presentation.HomeScreen
{
  using System;
  using VelnoLin.Services.NotificationService.Contracts;
  using VelnoLin.Presentation.Common;
  using VelnoLin.Presentation.Common.Commands;
  using VelnoLin.Presentation.Common.Contracts;
  using VelnoLin.Tools.Extensions;
  using VelnoLin.Fundamentals.Logging.Contracts;
  using Evvovik.Business.HomeScreen;
  using Evvovik.Business.HomeScreen.Contracts;
  using Evvovik.Presentation.HomeScreen.Contracts;

  /// <summary>
  /// The view model for reminder
  /// </summary>
  public class ReminderViewModel : ViewModelBase, IReminderViewModel
  {
    /// <summary>
    /// Colour names are returned as strings and resolved by the binding.
    /// </summary>
    private const string ALARM_COLOR = "Red";
    private const string NORMAL_COLOR = "White";

    private readonly INotificationSender _notificationSender;
    private ILogger _logger;

    private IOwsUICommand _doneCommand;
    private bool _done;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReminderViewModel"/> class.
    /// </summary>
    /// <param name="reminderModel">The reminder model.</param>
    /// <param name="loggerService">The logger service instance</param>
    /// <param name="notificationSender">The notification sender.</param>
    public ReminderViewModel(IReminderModel reminderModel, ILoggerService loggerService, INotificationSender notificationSender)
    {
      _notificationSender = notificationSender;
      Model = reminderModel;
      _logger = loggerService.GetLogger(GetType());
      _done = false;
    }

    /// <summary>
    /// Gets or sets the model.
    /// </summary>
    /// <value>The model.</value>
    public IReminderModel Model { get; set; }

    /// <summary>
    /// Gets the done command.
    /// </summary>
    /// <value>The done command.</value>
    public IOwsUICommand DoneCommand
    {
      get
      {
        if (_doneCommand == null)
        {
          _doneCommand = new OwsUICommand(
            o =>
            {
              SetToDone();
            },
            HandleDoneCommandCanExecute);
        }

        return _doneCommand;
      }
    }

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name => Model.Name;

    /// <summary>
    /// Gets or sets the last execution date.
    /// </summary>
    /// <value>The last execution date.</value>
    public string LastExecutionDate
    {
      get => Model.LastExecutionDate?.ToShortDateString() ?? string.Empty;
      set
      {
        if (string.IsNullOrWhiteSpace(value))
        {
          Model.LastExecutionDate = null;
          return;
        }

        if (DateTime.TryParse(value, out var result))
        {
          Model.LastExecutionDate = result;
        }
      }
    }

    /// <summary>
    /// Gets the date.
    /// </summary>
    /// <value>The date.</value>
    public string Date => Model.Date.ToShortDateString();

    /// <summary>
    /// Gets the date ticks.
    /// </summary>
    public long DateTicks => Model.Date.Ticks;

    /// <summary>
    /// Gets the executing program.
    /// </summary>
    public string ExecutingProgram => Model.ExecutingProgram;

    /// <summary>
    /// Gets a value indicating whether this <see cref="ReminderViewModel"/> is done.
    /// </summary>
    /// <value><c>true</c> if done; otherwise, <c>false</c>.</value>
    public bool Done
    {
      get => _done;
      // Setting false only resets the flag; setting true records today as the last execution,
      // advances the model and tells other clients.
      set
      {
        _done = value;
        RaisePropertyChanged(nameof(Done));
        if (value)
        {
          LastExecutionDate = DateTime.Now.ToShortDateString();
          Model.SetToDone();
          RaisePropertyChanged(nameof(LastExecutionDate));
          RaisePropertyChanged(nameof(Date));
          RaisePropertyChanged(nameof(DateColor));
          _notificationSender.Inform(new ReminderUpdatedNotification(_notificationSender.ClientGuid));
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether the <see cref="DoneCommand"/> is enabled.
    /// </summary>
    public bool DoneEnabled => !Model.AutomaticallySetToDone;

    /// <summary>
    /// Gets the color of the date.
    /// </summary>
    /// <value>
    /// The color of the date.
    /// </value>
    public string DateColor
    {
      get
      {
        // Date is the short date string of the model date, parsed back with the same culture.
        if (!DateTime.TryParse(Date, out var reminderDate))
        {
          return NORMAL_COLOR;
        }

        // Only dates strictly before today are overdue; today's reminders stay normal.
        return reminderDate.Date < DateTime.Now.Date ? ALARM_COLOR : NORMAL_COLOR;
      }
    }

    /// <summary>
    /// Executes the external program.
    /// </summary>
    public void ExecuteExternalProgram()
    {
      try
      {
        // Runs after the model starts the program; the reminder is marked done only when
        // auto-completion is set.
        Action updateReminder = () =>
        {
          if (Model.AutomaticallySetToDone)
          {
            SetToDone();
          }
        };
        Model.ExecuteExternalProgram(updateReminder);
      }
      catch (Exception ex)
      {
        _logger.Error(ex.Message, ex);
      }
    }

    /// <summary>
    /// Compares the reminders by their date. Used for sorting.
    /// </summary>
    /// <param name="other">Reminder to compare.</param>
    /// <returns>Comparison result.</returns>
    public int CompareTo(IReminderViewModel other)
    {
      // An unparsable date on either side makes the two compare as equal.
      if (!DateTime.TryParse(other.Date, out var otherDate))
      {
        return 0;
      }

      if (!DateTime.TryParse(Date, out var currentDate))
      {
        return 0;
      }

      if (currentDate.Year > otherDate.Year)
      {
        return 1;
      }

      if (currentDate.Year < otherDate.Year)
      {
        return -1;
      }

      if (currentDate.Month > otherDate.Month)
      {
        return 1;
      }

      if (currentDate.Month < otherDate.Month)
      {
        return -1;
      }

      if (currentDate.Day > otherDate.Day)
      {
        return 1;
      }

      return currentDate.Day < otherDate.Day ? -1 : 0;
    }

    /// <summary>
    /// Sets to done.
    /// </summary>
    private void SetToDone()
    {
      Done = true;
    }

    private bool HandleDoneCommandCanExecute(object arg)
    {
      if (Model == null)
      {
        return false;
      }

      // Reminders that complete automatically cannot be marked done by hand.
      return !Model.AutomaticallySetToDone;
    }
  }
}
