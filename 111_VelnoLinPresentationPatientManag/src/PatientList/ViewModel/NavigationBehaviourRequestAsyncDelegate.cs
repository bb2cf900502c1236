/*
 * Asynchronous handler signature taking a NavigationBehaviourDescription and a cancellation token;
 * the view model exposes one through RequestNavigationBehaviourAsync.
 */
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel
{
    public delegate Task NavigationBehaviourRequestAsyncDelegate(NavigationBehaviourDescription navigationBehaviourDescription, CancellationToken cancellationToken);
}
