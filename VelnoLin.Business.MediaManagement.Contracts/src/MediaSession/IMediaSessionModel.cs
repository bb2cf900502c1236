using System;
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Tools;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// A media session: the open workspaces of a patient.
    /// </summary>
    public interface IMediaSessionModel : IIdentifyable, INotifyPropertyChanged
    {
        string Title { get; }

        IOwsReadOnlyList<IMediaWorkspaceModel> OpenMediaWorkspaces { get; }

        /// <summary>
        /// Settable, whereas OpenMediaWorkspaces is read-only here; Add and Remove are the members
        /// that change it.
        /// </summary>
        IMediaWorkspaceModel CurrentMediaWorkspace { get; set; }

        void Add(IMediaWorkspaceModel workspace);

        void Remove(IMediaWorkspaceModel workspace);

        /// <summary>
        /// Success comes back as the return value; the workspace used and any frames come back as
        /// out arguments.
        /// </summary>
        bool TryAddMedia(IMediaWorkspaceSelectionStrategy selectionStrategy, IEnumerable<IMediaSummaryContainer> media, out IMediaWorkspaceModel mediaWorkspaceModel, out IEnumerable<IMediaFrameModel> frames);

        bool TryAddFrames(IMediaWorkspaceSelectionStrategy selectionStrategy, AddFramesContext addFramesContext, out IMediaWorkspaceModel mediaWorkspaceModel);

        bool IsAnonymous { get; }

        DateTime CreationTimeStamp { get; }

        IOwsReadOnlyList<IMediaFrameModel> MediaFrames { get; }

        int MediaSessionId { get; }

        /// <summary>
        /// Takes object rather than a typed medium, so a value of any type can be passed in.
        /// </summary>
        bool IsMediaFrameInSession(object media);
    }
}
