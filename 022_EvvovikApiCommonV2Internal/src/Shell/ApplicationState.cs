/*
 * Exposes the patient manager's current patient as an API patient summary.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Api.Common.V2.DomainModel;
using Evvovik.Api.Common.V2.Shell;

namespace Evvovik.Api.Common.V2.Internal.Shell
{
    class ApplicationState : IApplicationState
    {
        private readonly IPatientManager _patientManager;

        public ApplicationState(IPatientManager patientManager)
	    {
            _patientManager = patientManager;
	    }
	    /// <summary>
	    /// Returns null when no current patient model is set; otherwise it builds a new summary on
	    /// each call.
	    /// </summary>
	    public IPatientSummary TryGetCurrentPatient()
	    {
            var patientModel = _patientManager.CurrentPatientModel;
	        return patientModel == null ? null : new DomainModel.PatientSummary(patientModel);
	    }
    }
}
