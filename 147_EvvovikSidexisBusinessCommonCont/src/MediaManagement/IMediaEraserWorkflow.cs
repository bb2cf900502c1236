/*
 * Declares deleting and restoring of a media base model, each paired with a query that returns
 * QueryObjection values. Deletion returns a Task and takes a CancellationToken and a flag that
 * suppresses the user message, while restoring is synchronous.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.ActionQuery;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace  Evvovik.Sidexis.Business.Common.Contracts.MediaManagement
{
    public interface IMediaEraserWorkflow
    {
        IEnumerable<QueryObjection> CanDeleteMedia(IMediaBaseModel mediaBaseModel);
        IEnumerable<QueryObjection> CanRestoreMedia(IMediaBaseModel mediaBaseModel);
        Task DeleteMediaAsync(IMediaBaseModel mediaBaseModel, bool suppressUserMessage = false, CancellationToken cancellationToken = default);
        void RestoreMedia(IMediaBaseModel mediaBaseModel);
    }
}
