/*
 * Forwards Show and Close to delegates that must be assigned first; WorkspaceFactory sets both
 * when it creates a workspace.
 */
using Evvovik.Api.Common.V2.MediaWorkspace;
using System;

namespace Evvovik.Api.Common.V2.Internal.MediaWorkspace
{
    internal class WorkspaceController : IWorkspaceController
    {
        public Action ShowAction { get; set; }

        public Action CloseAction { get; set; }

        public void Show()
        {
            ShowAction();
        }

        public void Close()
        {
            CloseAction();
        }
    }
}
