using System.Collections.Generic;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// A workspace of the current media session showing media frames.
    /// </summary>
    public interface IMediaWorkspaceModel : IMediaWorkspaceBase, IIdentifyable, IClosable
    {
        string Title { get; }

        /// <summary>
        /// The database key of the stored workspace; 0 while it is not stored.
        /// </summary>
        int Key { get; }

        IMediaFrameModel CurrentMediaFrame { get; set; }

        IOwsReadOnlyList<IMediaFrameModel> MediaFrames { get; }

        IEnumerable<IMediaBaseModel> Media { get; }

        /// <summary>
        /// Both Add overloads hand back frames through an out argument instead of a return value.
        /// </summary>
        void Add(IEnumerable<IMediaSummaryContainer> media, out IEnumerable<IMediaFrameModel> frames);

        void Add(AddFramesContext addFramesContext, out IEnumerable<IMediaFrameModel> frames);

        /// <summary>
        /// Returns objections for the same frames that Remove takes, so they can be checked first.
        /// </summary>
        IEnumerable<QueryObjection> CanRemoveQuery(IEnumerable<IMediaFrameModel> frames);

        void Remove(IEnumerable<IMediaFrameModel> frames);

        void Show();

        void Close();

        UIElement TryGetWorkspaceView();

        bool ShouldBePersisted();
    }
}
