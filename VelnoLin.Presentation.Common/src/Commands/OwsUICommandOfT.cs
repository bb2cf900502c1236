using System;
using System.Globalization;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Commands;

namespace VelnoLin.Presentation.Common.Commands
{
    /// <summary>
    /// A view command whose parameter is a <typeparamref name="T"/>. A parameter of another type
    /// is converted when it can be (a XAML parameter often comes as text); one that cannot be
    /// converted makes CanExecute false and Execute do nothing. Null stands for default(T).
    /// </summary>
    public class OwsUICommand<T> : IOwsUICommand<T>
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;
        /// <summary>
        /// Handlers are kept here for RaiseCanExecuteChanged and also passed to CommandRequery. Add
        /// and remove must keep both in step.
        /// </summary>
        private EventHandler _canExecuteChanged;

        public OwsUICommand(Action<T> execute)
            : this(execute, null)
        {
        }

        public OwsUICommand(Action<T> execute, Func<T, bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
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

        public bool CanExecute(T parameter)
        {
            // Without a predicate the command is always executable.
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(T parameter)
        {
            // Direct calls honour the predicate as UI calls do.
            if (CanExecute(parameter))
            {
                _execute(parameter);
            }
        }

        bool System.Windows.Input.ICommand.CanExecute(object parameter)
        {
            // A parameter that cannot be converted disables the command.
            return TryConvert(parameter, out var value) && CanExecute(value);
        }

        void System.Windows.Input.ICommand.Execute(object parameter)
        {
            if (TryConvert(parameter, out var value))
            {
                Execute(value);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            _canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        private static bool TryConvert(object parameter, out T value)
        {
            // `is T` is false for null even when T is a reference type, hence the separate null
            // branch.
            if (parameter is T typed)
            {
                value = typed;
                return true;
            }

            value = default(T);
            if (parameter == null)
            {
                // Null fits reference and nullable types; for other value types default(T) stands in.
                return true;
            }

            // For int? the target is int, so "5" converts to 5.
            var targetType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                if (targetType.IsEnum && parameter is string text)
                {
                    // Case is ignored, so "red" parses as Red. Enum.Parse also accepts numeric
                    // text such as "1".
                    value = (T)Enum.Parse(targetType, text, true);
                    return true;
                }

                if (parameter is IConvertible && typeof(IConvertible).IsAssignableFrom(targetType))
                {
                    // Invariant culture makes "1.5" convert to 1.5 for double whatever the UI
                    // culture.
                    value = (T)Convert.ChangeType(parameter, targetType, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidCastException || exception is OverflowException || exception is ArgumentException)
            {
                value = default(T);
            }

            // Also reached for types with no conversion path, such as an object of an unrelated
            // class.
            return false;
        }
    }
}
