/*
 * Estimates memory cost for a workspace from its media and its configuration. CalcMemCost walks
 * each container's context tree and keeps only volume media summaries. It resolves each one to a
 * media model through the media manager, drops duplicate models, and collects each model's load
 * cost tokens. It then appends one token built from the workspace configuration's own cost, which
 * is computed with the query service.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Tools.Extensions.Memory;
using Evvovik.Api.Planning.V4.Configuration;
using Evvovik.Api.Planning.V4.Internal.Framework;
using static Evvovik.Api.Planning.V5.Internal.Framework.TreeNodeExtensions;
using Evvovik.Api.Planning.V4.Runtime.QueryService;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Api.Planning.V4.Internal.WorkspaceAndPhaseManagement
{
internal class MemCostCalculator
{
    private readonly IMediaManager _mediaManager;
    private readonly IQueryService _queryService;

    public MemCostCalculator(
        IMediaManager mediaManager,
        IQueryService queryService)
    {
        _mediaManager = mediaManager;
        _queryService = queryService;
    }

    public IEnumerable<MemCostToken> CalcMemCost(
        WorkspaceConfiguration workspaceConfiguration,
        IReadOnlyCollection<VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IMediaSummaryContainer>
            mediaSummaryContainers)
    {
        // Distinct runs on the resolved models, not on the summaries, so several volume summaries
        // that resolve to the same model count its cost once. Equality follows the default
        // comparer of the model type.
        var memCostTokens = mediaSummaryContainers
            .SelectMany(mediaSummaryContainer => mediaSummaryContainer.ContainerContext.ContextRoot.Flatten()
                .Select(treeNode => treeNode.MediaSummary)
                .OfType<VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes
                    .Types.VolumeMediaSummary>()
                .ToList())
            .Select((VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes
                .Types.VolumeMediaSummary
                volumeMediaSummary) =>
                _mediaManager.GetMediaModel<VelnoLin.Business.MediaManagement.Contracts.MediaBase.IMediaBaseModel>(
                    volumeMediaSummary.Guid))
            .Distinct()
            .SelectMany(mediaBaseModel => mediaBaseModel.CalcLoadMemCost())
            .ToList();

        var workspaceMemCost = workspaceConfiguration.CalcMemCost(_queryService, mediaSummaryContainers.ToMediaInfo());
        // Copies the workspace's permanent and peak values into a new token and appends it last,
        // so the list ends with it even when there are no volume media.
        var validationMemCost = new MemCostToken(workspaceMemCost.PermanentCostInByte, workspaceMemCost.LoadPeakCostInByte);

        memCostTokens.Add(validationMemCost);

        return memCostTokens;
    }
}
}
