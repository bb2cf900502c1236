namespace Evvovik.HomeScreen.Reminder
{
    using System;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Presentation.Common;
    using VelnoLin.Presentation.Common.Commands;
    using VelnoLin.Presentation.Common.Contracts;

    /// <summary>
    /// Wraps a ReminderModel for binding on the start screen. Sorting by CompareTo orders reminders
    /// by calendar day of Date.
    /// </summary>
    public class ReminderViewModel : ViewModelBase, IComparable<ReminderViewModel>
    {
        private ILogger _logger;

        private IOwsUICommand _doneCommand;

        private bool _done;

        public ReminderViewModel(ReminderModel reminderModel, ILoggerService loggerService)
        {
            this.Model = reminderModel;
            this._logger = loggerService.GetLogger(this.GetType());
            // Done starts false for every new view model and is not read back from the model.
            this._done = false;
        }

        public ReminderModel Model { get; set; }

        /// <summary>
        /// Gets the done button command.
        /// </summary>
        public IOwsUICommand DoneCommand
        {
            get
            {
                if (this._doneCommand != null)
                {
                    return this._doneCommand;
                }

                // Created on first read and reused afterwards, so every binding shares one command
                // instance.
                this._doneCommand = new OwsUICommand(this.HandleDoneCommand, this.HandleDoneCommandCanExecute);
                return this._doneCommand;
            }
        }

        public string Name
        {
            get
            {
                return this.Model.Name;
            }
        }

        public string LastExecutionDate
        {
            get
            {
                // A null date is shown as an empty string, and the string follows the current
                // culture's short date pattern.
                return this.Model.LastExecutionDate == null ? string.Empty : this.Model.LastExecutionDate.Value.ToShortDateString();
            }

            set
            {
                // Blank or whitespace input clears the stored date.
                if (string.IsNullOrWhiteSpace(value))
                {
                    this.Model.LastExecutionDate = null;
                    return;
                }

                DateTime lastExecutionDate;
                if (!DateTime.TryParse(value, out lastExecutionDate))
                {
                    // Text that fails to parse is ignored, leaving the previous date unchanged.
                    return;
                }

                this.Model.LastExecutionDate = lastExecutionDate;
            }
        }

        /// <summary>
        /// Gets the date.
        /// </summary>
        /// <value>
        /// The date.
        /// </value>
        public string Date
        {
            get
            {
                return this.Model.Date.ToShortDateString();
            }
        }

        public long DateTicks
        {
            get
            {
                return this.Model.Date.Ticks;
            }
        }

        public string ExecutingProgram
        {
            get
            {
                return this.Model.ExecutingProgram;
            }
        }

        public bool Done
        {
            get
            {
                return this._done;
            }

            set
            {
                this._done = value;
                this.RaisePropertyChanged("Done");
                // Setting false only clears the flag and leaves the model untouched.
                if (!value)
                {
                    return;
                }

                // Stored through the string setter, so only today's date is kept, with the time of
                // day dropped.
                this.LastExecutionDate = DateTime.Now.ToShortDateString();
                // LastExecutionDate, Date and DateColor are raised afterwards so the view refreshes
                // after the model has changed.
                this.Model.SetToDone();
                this.RaisePropertyChanged("LastExecutionDate");
                this.RaisePropertyChanged("Date");
                this.RaisePropertyChanged("DateColor");
            }
        }

        public bool DoneEnabled
        {
            get
            {
                // Reminders that are set to done automatically cannot be marked done by hand.
                return !this.Model.AutomaticallySetToDone;
            }
        }

        public string DateColor
        {
            get
            {
                DateTime reminderDate;
                // Date is reparsed from its own short date text, so any parse failure falls back
                // to White.
                if (!DateTime.TryParse(this.Date, out reminderDate))
                {
                    return "White";
                }

#pragma warning disable RCS1247 // Use ComparisonResult enumeration.
                // Only the day is compared. A reminder due today stays White and turns Red from
                // the next day.
                return reminderDate.Date < DateTime.Now.Date ? "Red" : "White";
#pragma warning restore RCS1247 // Use ComparisonResult enumeration.
            }
        }

        /// <summary>
        /// Executes the external program.
        /// </summary>
        public void ExecuteExternalProgram()
        {
            try
            {
                // The callback marks the reminder done only when AutomaticallySetToDone is set.
                this.Model.ExecuteExternalProgram(() =>
                {
                    if (this.Model.AutomaticallySetToDone)
                    {
                        this.SetToDone();
                    }
                });
            }
            catch (Exception exc)
            {
                // Any exception from starting the program is logged and not rethrown.
                this._logger.Error(exc.Message, exc);
            }
        }

        /// <summary>
        /// Compares the current instance with another object of the same type and returns an integer that indicates whether the
        /// current instance precedes, follows, or occurs in the same position in the sort order as the other object.
        /// </summary>
        /// <returns>
        /// A 32-bit signed integer that indicates the relative order of the objects being compared. The return value has these meanings: Value Meaning Less than zero This instance is less than <paramref name="other"/> ; Zero This instance is equal to <paramref name="other"/> ; Greater than zero This instance is greater than <paramref name="other"/> .
        /// </returns>
        /// <param name="other">An object to compare with this instance.</param>
        public int CompareTo(ReminderViewModel other)
        {
            DateTime otherDateTime;
            // If either date fails to parse, the pair counts as equal.
            if (!DateTime.TryParse(other.Date, out otherDateTime))
            {
                return 0;
            }

            DateTime currentDateTime;
            if (!DateTime.TryParse(this.Date, out currentDateTime))
            {
                return 0;
            }

            // Year, then month, then day are compared, so two reminders on the same day compare as
            // equal whatever their times.
            if (currentDateTime.Year > otherDateTime.Year)
            {
                return 1;
            }

            else if (currentDateTime.Year < otherDateTime.Year)
            {
                return -1;
            }

            else if (currentDateTime.Month > otherDateTime.Month)
            {
                return 1;
            }

            else if (currentDateTime.Month < otherDateTime.Month)
            {
                return -1;
            }

            else if (currentDateTime.Day > otherDateTime.Day)
            {
                return 1;
            }

            else if (currentDateTime.Day < otherDateTime.Day)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Sets the reminder to done.
        /// </summary>
        private void SetToDone()
        {
            this.Done = true;
        }

        /// <summary>
        /// Determines if the done command can execute.
        /// </summary>
        /// <param name="arg">The argument.</param>
        /// <returns>True or false.</returns>
        private bool HandleDoneCommandCanExecute(object arg)
        {
            // Without a model the Done button is disabled.
            if (this.Model == null)
            {
                return false;
            }

            return !this.Model.AutomaticallySetToDone;
        }

        private void HandleDoneCommand(object parameter)
        {
            this.SetToDone();
        }
    }
}
