using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Api.Common.V1.Shell;

namespace Evvovik.Api.Common.V1.Internal.Shell
{
    /// <summary>
    /// The first API version's application state: the second version's.
    /// </summary>
    internal class ApplicationState : V2.Internal.Shell.ApplicationState, IApplicationState
    {
        public ApplicationState(IPatientManager patientManager)
            : base(patientManager)
        {
        }
    }
}
