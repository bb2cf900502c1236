#region Using Directives
using System;
using System.Diagnostics;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;

#endregion

namespace CustomBootstrapper.Tools
{
    /// <summary>
    /// Relay Command class
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposable")]
    public class RelayCommand : ICommand
    {
        #region Fields

        readonly Action<object> _execute;
        readonly Predicate<object> _canExecute;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Create command
        /// </summary>
        /// <param name="execute">The execute action</param>
        /// <param name="description">The description </param>
        public RelayCommand(Action<object> execute, string description = null)
            : this(execute, null, description)
        {
        }

        /// <summary>
        /// Create command
        /// </summary>
        /// <param name="execute">The execute action</param>
        /// <param name="canExecute">The can execute</param>
        /// <param name="description">The description</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute, string description = null)
        {
            // execute must not be null, because Execute invokes it without checking.
            this._execute = execute;
            this._canExecute = canExecute;
            Description = description;
        }

        #endregion // Constructors

        #region ICommand Members

        /// <summary>
        /// Can execute changed event
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Subscribers are forwarded to CommandManager, so WPF re-evaluates CanExecute on its
            // own requery events; this class has no way to raise the event directly.
            add { CommandManager.RequerySuggested += value; }

            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Determines if the command can execute
        /// </summary>
        /// <param name="parameter">The parameter</param>
        /// <returns>true if it can execute</returns>
        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // A command without a predicate can always execute.
            return (this._canExecute == null) || this._canExecute(parameter);
        }

        /// <summary>
        /// Method to execute
        /// </summary>
        /// <param name="parameter">Parameter</param>
        public void Execute(object parameter)
        {
            // CanExecute is not checked again here; a caller that bypasses binding must check it
            // first.
            this._execute(parameter);
        }

        /// <summary>
        /// Gets the description
        /// </summary>
        public string Description { get; private set; }

        #endregion
    }
}
