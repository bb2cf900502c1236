/*
 * Turns the frames of an AddFramesContext into media summary containers for display: the
 * constructor maps each frame's MediaRoot through the summary helper once and stores the result,
 * and the GetMediaToDisplay override hands that stored list to the base class's MediaToDisplay. A
 * null context or null Frames yields an empty list, so callers never see null.
 */
using JetBrains.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Assertion = VelnoLin.Infrastructure.Core.Assertions.Assertion;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Data container type used to display media summaries.
    /// </summary>
    public sealed class DisplayFramePayload : DisplayPayload
    {
        /// <summary>
        /// Built once in the constructor with ToList, so frames added to the context afterwards are
        /// not reflected here.
        /// </summary>
        [NotNull]
        private readonly ReadOnlyCollection<IMediaSummaryContainer> _mediaSummaries;

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayFramePayload" /> class.
        /// </summary>
        public DisplayFramePayload([NotNull] IMediaBaseModelToSummaryHelper mediaBaseModelToSummaryHelper, [CanBeNull] AddFramesContext addFramesContext, IMediaWorkspaceSelectionStrategy workspaceSelectionStrategy = null)
              : base(workspaceSelectionStrategy)
        {
            AddFramesContext = addFramesContext;

            // Either a null context or a context whose Frames is null takes the empty branch;
            // three frames give three containers in frame order.
            _mediaSummaries = addFramesContext?.Frames == null
                ? new ReadOnlyCollection<IMediaSummaryContainer>(new List<IMediaSummaryContainer>())
                : new ReadOnlyCollection<IMediaSummaryContainer>(addFramesContext.Frames.Select((IMediaFrameModel mediaFrameModel) => mediaBaseModelToSummaryHelper.GetMediaContainerForRepresentative(mediaFrameModel.MediaRoot)).ToList());
        }

        /// <summary>
        /// Gets the <see cref="AddFramesContext"/>.
        /// </summary>
        public AddFramesContext AddFramesContext
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the <see cref="List{T}"/> with the <see cref="IMediaSummaryContainer"/> to display.
        /// </summary>
        protected override IReadOnlyList<IMediaSummaryContainer> GetMediaToDisplay()
        {
            // Returns the same instance on every call.
            return _mediaSummaries;
        }
    }
}
