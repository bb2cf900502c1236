/*
 * Estimates the memory a workspace session needs, as a list of cost tokens. Every container's
 * context tree is flattened and only its volume media summaries are kept. Each summary is resolved
 * through the media manager to its media model, and duplicate models are dropped. Each remaining
 * model then contributes its own load cost tokens. One extra token for the workspace configuration
 * is appended last, computed by the query service from the media info of all containers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Tools.Extensions.Memory;
using Evvovik.Api.Planning.V5.Configuration;
using Evvovik.Api.Planning.V5.Internal.Framework;
using Evvovik.Api.Planning.V5.Runtime.QueryService;

namespace Evvovik.Api.Planning.V5.Internal.WorkspaceAndPhaseManagement
{
  internal class MemCostCalculator
  {
    private readonly IMediaManager _mediaManager;
    private readonly IQueryService _queryService;

    public MemCostCalculator(IMediaManager mediaManager, IQueryService queryService)
    {
      _mediaManager = mediaManager;
      _queryService = queryService;
    }

    public IEnumerable<MemCostToken> CalcMemCost(WorkspaceConfiguration workspaceConfiguration,
                                                 IReadOnlyCollection<IMediaSummaryContainer> mediaSummaryContainers)
    {
      // The pipeline is built eagerly, so every model is fetched once per call. Distinct runs on
      // the resolved models, not on the summaries, and uses their default equality: a volume that
      // appears in two containers counts once only if both lookups give equal models.
      var loadMemCost = mediaSummaryContainers.SelectMany(c => c.ContainerContext.ContextRoot.Flatten() // flat
                                                                .Select(treeNode => treeNode.MediaSummary)
                                                                .OfType<VolumeMediaSummary>()
                                                                .ToList()) // type filter
                                              .ToList()
                                              .Select(GetMediaModel) // to get the real data size
                                              .Distinct() // the same medium can be used multiple times in a workspace session
                                              .SelectMany(mediaBaseModel => mediaBaseModel.CalcLoadMemCost()) // dependent on the measurable nature (and subclass) it has to be calculated property
                                              .ToList(); // eager evaluation



      // The configuration cost sees the media info of every container, not only the volume
      // summaries filtered above.
      var memConfigurationCost          = workspaceConfiguration.CalcMemCost(_queryService, mediaSummaryContainers.ToMediaInfo());
      var configurationMemCostCostToken = new MemCostToken(memConfigurationCost.PermanentCostInByte, memConfigurationCost.LoadPeakCostInByte);

      // The configuration token always comes last, so the list holds at least one token even when
      // no volume media is found.
      loadMemCost.Add(configurationMemCostCostToken);

      return loadMemCost;
    }

    /// <summary>
    /// The model is looked up by the summary's Guid.
    /// </summary>
    private IMediaBaseModel GetMediaModel(VolumeMediaSummary volumeMediaSummary)
      => _mediaManager.GetMediaModel<IMediaBaseModel>(volumeMediaSummary.Guid);
  }
}
