using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// Decides whether media can be added to a kind of workspace and creates (or returns) the workspace instance.
    /// </summary>
    public interface IMediaWorkspacePrototype : IMediaWorkspaceBase
    {
        bool CanAdd(AddFramesContext addFramesContext);

        bool CanAdd(IEnumerable<IMediaSummaryContainer> media);

        IMediaWorkspaceModelInternal GetInstance();
    }
}
