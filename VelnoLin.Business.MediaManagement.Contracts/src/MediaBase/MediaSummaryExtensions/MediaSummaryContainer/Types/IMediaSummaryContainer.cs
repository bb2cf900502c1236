using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    /// <summary>
    /// Groups the summaries of the media nodes that are opened together (e.g. a volume with its scan).
    /// </summary>
    public interface IMediaSummaryContainer
    {
        IMediaSummary Info { get; }

        IEnumerable<IMediaSummary> GetContainingSummaries();

        /// <summary>
        /// The context the container was built in: the media summary tree it belongs to.
        /// </summary>
        IMediaSummaryContainerContext ContainerContext { get; }
    }
}
