/*
 * Holds the open tools area view together with the close handle from the user input lock;
 * ToolsAreaController keeps one while the area is open and disposes the handle on close.
 */
using VelnoLin.Infrastructure.Core;
using System;

namespace Evvovik.ToolsArea.Client
{
    internal class ToolsAreaControllerScope
    {
        private readonly IDisposable _disposeHandle;
        private readonly ToolsAreaView _toolsAreaView;

        internal ToolsAreaControllerScope(ToolsAreaView view, IDisposable disposeHandle)
        {
            _disposeHandle = disposeHandle;
            _toolsAreaView = view;
        }

        public IDisposable CloseHandle => _disposeHandle;

        internal ToolsAreaView View
        {
            get { return _toolsAreaView; }
        }
    }
}
