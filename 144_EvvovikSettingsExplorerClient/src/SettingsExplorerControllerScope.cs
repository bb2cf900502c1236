using System;
using VelnoLin.Tools.Commands.Contracts;

namespace Evvovik.SettingsExplorer.Client
{
    /// <summary>
    /// Holds what one open settings view owns: the view, its F1 help command and the handle that
    /// ends the input lock. An instance lives from opening until close, and a new one is made for
    /// each opening.
    /// </summary>
    internal class SettingsExplorerControllerScope
    {
        private readonly SettingsExplorerView _view;

        private readonly IOwsCommand _helpF1Command;

        private readonly IDisposable _closeHandle;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsExplorerControllerScope" /> class.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="helpF1Command">The help command.</param>
        /// <param name="closeHandle">The closing handle.</param>
        public SettingsExplorerControllerScope(SettingsExplorerView view, IOwsCommand helpF1Command, IDisposable closeHandle)
        {
            _view = view;
            _helpF1Command = helpF1Command;
            _closeHandle = closeHandle;
        }

        public SettingsExplorerView View => _view;

        public IOwsCommand HelpF1Command => _helpF1Command;

        public IDisposable CloseHandle => _closeHandle;
    }
}
