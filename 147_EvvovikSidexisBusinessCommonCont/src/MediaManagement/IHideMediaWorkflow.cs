/*
 * Declares hiding and unhiding of a media base model, each paired with a query that returns
 * QueryObjection values; HideMedia can suppress the user message.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;

public interface IHideMediaWorkflow
{
    IEnumerable<QueryObjection> CanHideMedia(IMediaBaseModel mediaBaseModel);
    IEnumerable<QueryObjection> CanUnHideMedia(IMediaBaseModel mediaBaseModel);
        
    void HideMedia(IMediaBaseModel mediaBaseModel, bool suppressUserMessage = false);
    void UnHideMedia(IMediaBaseModel mediaBaseModel);
}
