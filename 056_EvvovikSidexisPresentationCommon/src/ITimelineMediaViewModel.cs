/*
 * Read-only contract exposing a timeline's media as media summary containers; it offers no way to
 * change them.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using MediaSummaryContainer = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;

namespace Evvovik.Sidexis.Presentation.Common.Contracts
{
    public interface ITimelineMediaViewModel
    {
        /// <summary>
        /// The element type resolves through the MediaSummaryContainer alias declared above.
        /// </summary>
        IEnumerable<MediaSummaryContainer.Types.IMediaSummaryContainer> ItemsSource { get; }
    }
}
