/*
 * Contract for putting media into a workspace, either as pairs of a media model and a Guid, with
 * an optional proposed workspace type, or as converted DTOs.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Sidexis.Business.Common.Contracts.Media;

namespace Evvovik.Presentation.Exposure;

public interface IMediaDisplayer
{
    void AddMediaToWorkspace(IList<Tuple<IMediaBaseModel, Guid>> models, string proposedWorkspaceType = null);

    void AddMediaToWorkspace(IList<IConvertedDdToOwsDto> convertedDdToOwsDto);
}
