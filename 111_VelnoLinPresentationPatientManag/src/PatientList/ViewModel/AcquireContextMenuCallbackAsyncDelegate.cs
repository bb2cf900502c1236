/*
 * Signature for the view model's AcquireContextMenuCallbackAsync property: given a patient and a
 * cancellation token, it asynchronously returns that patient's context menu collection.
 */
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;

namespace VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel
{
    public delegate Task<ContextMenuCollection> AcquireContextMenuCallbackAsyncDelegate(IPatientModel patient, CancellationToken cancellationToken);
}
