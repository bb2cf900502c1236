using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Commands.Contracts;

namespace VelnoLin.Tools.Commands
{
    /// <summary>
    /// Keeps the registered commands per context id. Thread safe; lists handed out are copies.
    /// </summary>
    public class OwsCommandManager : IOwsCommandManager
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Guid, List<IOwsCommand>> _commands = new Dictionary<Guid, List<IOwsCommand>>();

        public event EventHandler RegisteredCommandsChanged;

        public IOwsCommand CreateCommand(string key, ContextCategory category, Action<object> execute, Func<object, bool> canExecute = null)
        {
            return new OwsCommand(key, category, execute, canExecute);
        }

        /// <summary>
        /// Without a contextId the command goes under Guid.Empty, which is a context id like any
        /// other.
        /// </summary>
        public void RegisterCommand(IOwsCommand command, Guid contextId = default(Guid))
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            lock (_lock)
            {
                if (!_commands.TryGetValue(contextId, out var commands))
                {
                    commands = new List<IOwsCommand>();
                    _commands.Add(contextId, commands);
                }

                // Keys are compared ordinally and case-sensitively. A command with a key already
                // in this context replaces the old one at its position.
                var index = commands.FindIndex(registered => registered.Key == command.Key);
                if (index >= 0)
                {
                    commands[index] = command;
                }
                else
                {
                    commands.Add(command);
                }
            }

            // Raised after the lock is released, so handlers never run while it is held. It is
            // raised for a replacement as well as for an addition.
            OnRegisteredCommandsChanged();
        }

        public void RegisterCommands(IEnumerable<IOwsCommand> commands, Guid contextId = default(Guid))
        {
            // A null list registers nothing. A null item throws, but only after the items before
            // it are registered.
            foreach (var command in commands ?? Enumerable.Empty<IOwsCommand>())
            {
                RegisterCommand(command, contextId);
            }
        }

        public bool UnregisterCommand(string key, Guid contextId = default(Guid))
        {
            bool removed;
            lock (_lock)
            {
                if (!_commands.TryGetValue(contextId, out var commands))
                {
                    return false;
                }

                removed = commands.RemoveAll(registered => registered.Key == key) > 0;
                // A context whose last command is removed is dropped, so the dictionary holds no
                // empty lists.
                if (commands.Count == 0)
                {
                    _commands.Remove(contextId);
                }
            }

            if (removed)
            {
                OnRegisteredCommandsChanged();
            }

            return removed;
        }

        public void UnregisterCommands(IEnumerable<IOwsCommand> commands, Guid contextId = default(Guid))
        {
            foreach (var command in commands ?? Enumerable.Empty<IOwsCommand>())
            {
                if (command != null)
                {
                    UnregisterCommand(command.Key, contextId);
                }
            }
        }

        public List<IOwsCommand> GetRegisteredCommands(Guid contextId)
        {
            lock (_lock)
            {
                // A copy, so callers can change it and can enumerate it while others register.
                return _commands.TryGetValue(contextId, out var commands) ? commands.ToList() : new List<IOwsCommand>();
            }
        }

        public List<IOwsCommand> GetRegisteredCommands(ContextCategory category, Guid contextId)
        {
            // Commands whose Category is null are left out.
            return GetRegisteredCommands(contextId).Where(command => command.Category != null && command.Category.Overlaps(category)).ToList();
        }

        public void InvalidateRequerySuggested()
        {
            List<IOwsCommand> all;
            lock (_lock)
            {
                // Taken as a snapshot under the lock. The events are raised outside it, so
                // handlers may register or unregister commands.
                all = _commands.Values.SelectMany(commands => commands).ToList();
            }

            foreach (var command in all)
            {
                command.RaiseCanExecuteChangedEvent();
            }
        }

        private void OnRegisteredCommandsChanged()
        {
            RegisteredCommandsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
