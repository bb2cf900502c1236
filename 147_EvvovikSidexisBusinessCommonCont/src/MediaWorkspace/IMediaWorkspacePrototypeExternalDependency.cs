/*
 * Declares CanAdd checks over media models, summary containers or frames. Create takes a workspace
 * model and returns an IMediaWorkspaceInstanceExternalDependency, which carries the add, remove,
 * layout and activation hooks for that instance.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    public interface IMediaWorkspacePrototypeExternalDependency
    {
        bool CanAdd(IEnumerable<IMediaBaseModel> media);

        bool CanAdd(IEnumerable<IMediaSummaryContainer> mediaSummaryContainers);

        bool CanAdd(IEnumerable<IMediaFrameModel> frames);

        IMediaWorkspaceInstanceExternalDependency Create(IMediaWorkspaceModel instance);
    }
}
