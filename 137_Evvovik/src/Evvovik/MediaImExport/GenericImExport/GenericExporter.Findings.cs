using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.MediaImExport.GenericImExport
{
    public partial class GenericExporter
    {
        /// <summary>
        /// The findings of the exported media: only media that have findings are asked for them, and a
        /// finding reached through several media is exported once (by its Guid).
        /// </summary>
        private IReadOnlyCollection<IFindingModel> CollectRelevantFindings(IReadOnlyCollection<IMediaBaseModel> mediaBaseModels)
        {
            return mediaBaseModels
                .Where(mediaBaseModel => mediaBaseModel.HasFinding)
                .SelectMany(mediaBaseModel => _findingManager.GetFindingsOfMedia(mediaBaseModel) ?? Enumerable.Empty<IFindingModel>())
                .GroupBy(finding => finding.Guid)
                .Select(group => group.First())
                .ToList();
        }
    }
}
