using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection
{
    /// <summary>
    /// Registers how strongly a workspace type wants to show given media (lower is preferred).
    /// </summary>
    public interface IOrderHintBasedMediaWorkspaceSorterRegistrar
    {
        void RegisterWorkspaceType(string logicalTypeName, Func<IEnumerable<IMediaSummaryContainer>, int> orderHint);
    }
}
