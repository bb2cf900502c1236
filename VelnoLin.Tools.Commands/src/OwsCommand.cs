using System;
using System.Collections.Generic;
using System.Windows.Media;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;

namespace VelnoLin.Tools.Commands
{
    /// <summary>
    /// An <see cref="IOwsCommand"/> that runs a delegate. Without a can-execute delegate it can
    /// always execute.
    /// </summary>
    public class OwsCommand : IOwsCommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;
        private EventHandler _canExecuteChanged;

        /// <summary>
        /// The short constructor gives each command a fresh Guid as its key, so two such commands
        /// never replace each other in the manager.
        /// </summary>
        public OwsCommand(Action<object> execute, Func<object, bool> canExecute = null)
            : this(Guid.NewGuid().ToString(), ContextCategory.None, execute, canExecute)
        {
        }

        public OwsCommand(string key, ContextCategory category, Action<object> execute, Func<object, bool> canExecute = null)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("A command needs a key.", nameof(key));
            }

            Key = key;
            // A null category becomes None, so Category is never null on this class.
            Category = category ?? ContextCategory.None;
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <inheritdoc />
        public event EventHandler CanExecuteChanged
        {
            // Each handler is added both to this command and to CommandRequery. Remove takes it
            // from both, so neither keeps a handler that was removed.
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

        /// <summary>
        /// The manager matches commands by Key. Changing it after registering changes which entry a
        /// later register or unregister finds.
        /// </summary>
        public string Key { get; set; }

        public ContextCategory Category { get; }

        public string Title { get; set; }

        public string Tooltip { get; set; }

        public Uri ImageUri { get; set; }

        public Brush ImageBrush { get; set; }

        public string OrderHint { get; set; }

        public IEnumerable<IOwsCommandShortcut> Shortcuts { get; set; } = new IOwsCommandShortcut[0];

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>Runs the command if it can execute with <paramref name="parameter"/>.</summary>
        public void Execute(object parameter)
        {
            // The delegate never runs when the can-execute delegate returns false, even if the
            // caller skipped CanExecute.
            if (CanExecute(parameter))
            {
                _execute(parameter);
            }
        }

        public void RaiseCanExecuteChangedEvent()
        {
            // Reaches only the handlers kept on this command, not those held by CommandRequery for
            // other commands.
            _canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString()
        {
            return Key;
        }
    }
}
