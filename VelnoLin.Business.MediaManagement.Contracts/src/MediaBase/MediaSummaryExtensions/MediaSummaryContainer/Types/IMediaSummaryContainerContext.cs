using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types
{
    /// <summary>
    /// The context a media summary container was built in.
    /// </summary>
    public interface IMediaSummaryContainerContext
    {
        /// <summary>
        /// The root of the typed summary tree the container was built from; containers built from
        /// the same tree share it.
        /// </summary>
        IRootTreeNode<TypedMediaSummary> ContextRoot { get; }
    }
}
