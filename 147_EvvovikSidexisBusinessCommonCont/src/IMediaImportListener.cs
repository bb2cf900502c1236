/*
 * Contract for showing imported media: summaries are fetched for the imported media guids and then
 * passed to DisplayNewMedia, which returns a bool.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
    using MediaSummaryContainer = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
    using System;
    using System.Collections.Generic;

    public interface IMediaImportListener
    {
        List<MediaSummaryContainer.Types.IMediaSummaryContainer> GetMediaSummaries(IReadOnlyCollection<Guid> importedMediaGuids);

        /// <summary>
        /// Both flags default to false, so a repeated flash and a user message on failure happen
        /// only when a caller asks for them.
        /// </summary>
        bool DisplayNewMedia(IReadOnlyCollection<MediaSummaryContainer.Types.IMediaSummaryContainer> media, bool waitAndRepeatFlash = false, bool showUserMessageIfFail = false);
    }
}
