using System;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Commands;

namespace VelnoLin.Presentation.Common.Commands
{
    /// <summary>
    /// A view command that runs a delegate. Without a can-execute delegate it can always execute;
    /// <see cref="Execute"/> does nothing while it cannot. <see cref="ICommand.CanExecuteChanged"/>
    /// is raised by <see cref="RaiseCanExecuteChanged"/> and, where WPF runs, whenever WPF suggests
    /// a requery (<c>CommandManager.InvalidateRequerySuggested</c>).
    /// </summary>
    public class OwsUICommand : IOwsUICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;
        private EventHandler _canExecuteChanged;

        public OwsUICommand(Action execute)
            : this(execute, null)
        {
        }

        public OwsUICommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            _execute = parameter => execute();
            _canExecute = canExecute == null ? (Func<object, bool>)null : parameter => canExecute();
        }

        public OwsUICommand(Action<object> execute)
            : this(execute, (Func<object, bool>)null)
        {
        }

        public OwsUICommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <summary>
        /// Runs with the command parameter; whether it can run does not depend on the parameter.
        /// </summary>
        public OwsUICommand(Action<object> execute, Func<bool> canExecute)
            : this(execute, canExecute == null ? (Func<object, bool>)null : parameter => canExecute())
        {
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                _canExecuteChanged += value;
                CommandRequery.Subscribe(value);
            }
            remove
            {
                _canExecuteChanged -= value;
                CommandRequery.Unsubscribe(value);
            }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute(parameter);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            _canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
