using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using System.Collections.Generic;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    /// <summary>
    /// The media model kernel external dependency contract.
    /// Modules external to a virtual media model kernel implementation can implement this contract in order to extend the
    /// basic feature set of the media model kernel in a loosely coupled way.
    /// </summary>
    public interface IMediaWorkspaceInstanceExternalDependency: IClosable
    {
        #region AddOperation
        /// <summary>
        /// Extension hook on a single workspace instance; the Pre and Post calls bracket the
        /// workspace's add and remove steps.
        /// </summary>
        bool CanAdd(IEnumerable<IMediaSummaryContainer> mediaSummaryContainers);

        bool CanAdd(IEnumerable<IMediaFrameModel> frames);
        
        /// <summary>
        /// Called with the media before frames are created; PostAdd then gets the frames that were
        /// created.
        /// </summary>
        void PreAdd(IEnumerable<IMediaBaseModel> media);

        void PostAdd(IEnumerable<IMediaFrameModel> frames);
        #endregion

        #region RemoveOperation
        /// <summary>
        /// An empty result means removal is allowed.
        /// </summary>
        IEnumerable<QueryObjection> CanRemoveQuery(IEnumerable<IMediaFrameModel> frames);

        void PreRemove(IEnumerable<IMediaFrameModel> frames);

        void PostRemove(IEnumerable<IMediaFrameModel> frames);
        #endregion

        /// <summary>
        /// Called after layout has finished, so frame geometry is final by then.
        /// </summary>
        void PostLayoutCompleted();

        bool CanChangeMediaFrame(IMediaFrameModel frameToChange);

        void OnActivated();
    }
}
