using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using VelnoLin.Tools.Context;

namespace VelnoLin.Tools.Commands.Contracts
{
    /// <summary>
    /// A command that the command manager can register under a key, with the texts, icon and
    /// keyboard shortcuts the shell shows for it.
    /// </summary>
    public interface IOwsCommand : ICommand
    {
        /// <summary>Unique key of the command; the command manager registers and removes commands by it.</summary>
        string Key { get; }

        /// <summary>The shell area the command belongs to.</summary>
        ContextCategory Category { get; }

        string Title { get; set; }

        string Tooltip { get; set; }

        Uri ImageUri { get; set; }

        Brush ImageBrush { get; set; }

        /// <summary>Sort key among the commands of one category (compared as text).</summary>
        string OrderHint { get; set; }

        IEnumerable<IOwsCommandShortcut> Shortcuts { get; set; }

        /// <summary>Raises <see cref="ICommand.CanExecuteChanged"/>.</summary>
        void RaiseCanExecuteChangedEvent();
    }
}
