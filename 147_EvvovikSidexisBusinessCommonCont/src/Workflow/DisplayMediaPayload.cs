using JetBrains.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Data container type used to display media summaries.
    /// </summary>
    public sealed class DisplayMediaPayload : DisplayPayload
    {
        /// <summary>
        /// Holder field.
        /// </summary>
        [NotNull]
        private readonly ReadOnlyCollection<IMediaSummaryContainer> _mediaToDisplay;

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayMediaPayload" /> class.
        /// </summary>
        /// <param name="mediaToDisplay"></param>
        /// <param name="workspaceSelectionStrategy"></param>
        public DisplayMediaPayload([NotNull, ItemNotNull] IEnumerable<IMediaSummaryContainer> mediaToDisplay, IMediaWorkspaceSelectionStrategy workspaceSelectionStrategy = null)
            : base(workspaceSelectionStrategy)
        {
            // Null input gives an empty list despite the NotNull annotation. Otherwise the
            // sequence is copied once, so later changes to the source are not seen and lazy
            // sequences are evaluated only here.
            _mediaToDisplay = mediaToDisplay == null
                ? new ReadOnlyCollection<IMediaSummaryContainer>(new List<IMediaSummaryContainer>())
                : new ReadOnlyCollection<IMediaSummaryContainer>(mediaToDisplay.ToList());
        }

        /// <summary>
        /// Gets the <see cref="List{T}"/> with the <see cref="IMediaSummaryContainer"/> to display.
        /// </summary>
        protected override IReadOnlyList<IMediaSummaryContainer> GetMediaToDisplay()
        {
            return _mediaToDisplay;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Lists the Guid of every summary inside every container, flattened. Two containers
            // with two summaries each give four comma-separated Guids.
            return string.Join(", ", _mediaToDisplay.SelectMany(medium => medium.GetContainingSummaries().Select(sum => sum.Guid)));
        }
    }
}
