using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace VelnoLin.Business.MediaManagement.Media
{
    /// <summary>
    /// Finds the media summary container a loaded medium stands for: the containers of the medium's
    /// stored tree are built, and the medium's own container is taken, else the first container (parents
    /// come before children) that holds the medium (a scan is held by the containers of its images).
    /// </summary>
    public class MediaBaseModelToSummaryHelper : IMediaBaseModelToSummaryHelper
    {
        private readonly Func<IMediaSummaryGateway> _mediaSummaryGateway;
        private readonly Func<IMediaSummaryContainerBuilder> _containerBuilder;

        public MediaBaseModelToSummaryHelper(Func<IMediaSummaryGateway> mediaSummaryGateway, Func<IMediaSummaryContainerBuilder> containerBuilder)
        {
            _mediaSummaryGateway = mediaSummaryGateway ?? throw new ArgumentNullException(nameof(mediaSummaryGateway));
            _containerBuilder = containerBuilder ?? throw new ArgumentNullException(nameof(containerBuilder));
        }

        /// <summary>The container of the medium; null for no medium or a medium that is not stored.</summary>
        public IMediaSummaryContainer GetMediaContainerForRepresentative(IMediaBaseModel mediaBaseModel)
        {
            if (mediaBaseModel == null)
            {
                return null;
            }

            var summarySet = _mediaSummaryGateway().GetSummarySet(mediaBaseModel.Guid, true);
            if (summarySet?.Summaries == null || !summarySet.Summaries.Any())
            {
                return null;
            }

            var containers = _containerBuilder().BuildContainer(summarySet, true).ToList();
            return MediaSummaryContainerLookup.TryFindContainerOf(containers, mediaBaseModel.Guid);
        }
    }

    /// <summary>
    /// Picks the container of a medium among built containers.
    /// </summary>
    internal static class MediaSummaryContainerLookup
    {
        /// <summary>
        /// The container of the medium itself, else the first container that holds the medium; null if
        /// none does.
        /// </summary>
        internal static IMediaSummaryContainer TryFindContainerOf(IList<IMediaSummaryContainer> containers, Guid mediaGuid)
        {
            return containers.FirstOrDefault(container => container?.Info != null && container.Info.Guid == mediaGuid)
                   ?? containers.FirstOrDefault(container => container != null &&
                                                             (container.GetContainingSummaries() ?? Enumerable.Empty<IMediaSummary>())
                                                             .Any(summary => summary != null && summary.Guid == mediaGuid));
        }
    }
}
