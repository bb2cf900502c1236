/*
 * Declares one method that takes a read-only collection of media summary containers together with
 * all outsourced roots, given as tree nodes of TypedMediaSummary, and returns a read-only
 * collection of containers.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaRelocation;

public interface IMediaRelocationWorkflow
{
    IReadOnlyCollection<IMediaSummaryContainer> TryMakeMediaAccessible(
        IReadOnlyCollection<IMediaSummaryContainer> media,
        IReadOnlyCollection<IRootTreeNode<TypedMediaSummary>> allOutsourcedRoots);
}
