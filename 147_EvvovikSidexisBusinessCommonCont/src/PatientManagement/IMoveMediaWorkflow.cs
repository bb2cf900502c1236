/*
 * Declares a synchronous check and an asynchronous, cancellable move for one media base model.
 */
using System.Threading;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using System.Threading.Tasks;

namespace Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;

public interface IMoveMediaWorkflow
{
    bool CanMoveMedia(IMediaBaseModel selectedMedia);
    Task MoveMediaAsync(IMediaBaseModel selectedMedia, CancellationToken cancellationToken = default);
}
