using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer
{
    /// <summary>
    /// Groups media summaries into the containers that are opened together.
    /// </summary>
    public interface IMediaSummaryContainerBuilder
    {
        /// <summary>
        /// includeIncomplete defaults to false on both flat overloads; the tree overload takes no
        /// such flag.
        /// </summary>
        IEnumerable<IMediaSummaryContainer> BuildContainer(IMediaSummarySet mediaSummarySet, bool includeIncomplete = false);

        IEnumerable<IMediaSummaryContainer> BuildContainer(IEnumerable<IMediaSummary> mediaSummaries, bool includeIncomplete = false);

        /// <summary>
        /// Takes a typed tree, such as one returned by BuildTypedTree.
        /// </summary>
        IEnumerable<IMediaSummaryContainer> BuildContainer(IRootTreeNode<TypedMediaSummary> rootTreeNode);

        /// <summary>
        /// Returns a sequence of roots, so one summary set may yield several separate trees.
        /// </summary>
        IEnumerable<IRootTreeNode<TypedMediaSummary>> BuildTypedTree(IMediaSummarySet mediaSummarySet);

        IEnumerable<IRootTreeNode<IMediaSummary>> BuildTree(IMediaSummarySet mediaSummarySet);
    }
}
