using System;
using System.Collections.Generic;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;

namespace VelnoLin.Tools.Extensions.Commands.Contracts
{
    /// <summary>
    /// Creates commands and keeps the registered ones, per context id (<see cref="Guid.Empty"/>
    /// for application-wide commands, else the content id of the view they belong to).
    /// </summary>
    public interface IOwsCommandManager
    {
        /// <summary>Raised after commands were registered or unregistered.</summary>
        event EventHandler RegisteredCommandsChanged;

        IOwsCommand CreateCommand(string key, ContextCategory category, Action<object> execute, Func<object, bool> canExecute = null);

        /// <summary>Registers <paramref name="command"/>; a command of the same key in that context is replaced.</summary>
        void RegisterCommand(IOwsCommand command, Guid contextId = default(Guid));

        void RegisterCommands(IEnumerable<IOwsCommand> commands, Guid contextId = default(Guid));

        /// <summary>Removes the command of <paramref name="key"/> from the context; false if none was registered.</summary>
        bool UnregisterCommand(string key, Guid contextId = default(Guid));

        void UnregisterCommands(IEnumerable<IOwsCommand> commands, Guid contextId = default(Guid));

        /// <summary>The commands registered in the context, in registration order.</summary>
        List<IOwsCommand> GetRegisteredCommands(Guid contextId);

        /// <summary>The commands registered in the context whose category has a part of <paramref name="category"/>.</summary>
        List<IOwsCommand> GetRegisteredCommands(ContextCategory category, Guid contextId);

        /// <summary>Asks every registered command to raise its CanExecuteChanged.</summary>
        void InvalidateRequerySuggested();
    }
}
