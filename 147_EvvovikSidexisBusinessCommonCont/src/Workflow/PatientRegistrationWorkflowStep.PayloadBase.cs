using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Registration with a payload that carries the patient itself (for example an already loaded
    /// patient model, <see cref="RegisterPatientModelPayload"/>); the rules are those of
    /// <see cref="RegisterPatientPayload"/>.
    /// </summary>
    public sealed partial class PatientRegistrationWorkflowStep : IWorkflowStep<RegisterPatientPayloadBase>
    {
        /// <summary>
        /// Checks if it is allowed to register the payload's patient (or, without one, to log out).
        /// </summary>
        public bool CanPerform(RegisterPatientPayloadBase input)
        {
            if (!_patientModuleLoaded && input.HasPatient)
            {
                return false;
            }

            // The registered patient again (or logout while none is given) is always allowed.
            var registeredPatient = _patientRegistrationManager.RegisteredPatient;
            if (registeredPatient != null && input.Equals(registeredPatient))
            {
                return true;
            }

            return _patientClosable.IsPatientClosable();
        }

        /// <summary>
        /// Logs out the registered patient (asking to save its session) and registers the payload's
        /// patient. A cancelled logout sets <see cref="RegisterPatientPayloadBase.Cancel"/> and
        /// leaves the registered patient in place; a payload without a patient only logs out.
        /// </summary>
        public void Perform(RegisterPatientPayloadBase input)
        {
            var registeredPatient = _patientRegistrationManager.RegisteredPatient;
            if (registeredPatient != null)
            {
                if (input.HasPatient && input.Equals(registeredPatient))
                {
                    // Patient already registered
                    return;
                }

                var logoutPayload = new RegisterPatientPayload(Guid.Empty);
                LogoutPatient(logoutPayload);
                if (logoutPayload.Cancel)
                {
                    input.Cancel = true;
                    return;
                }
            }

            if (!input.HasPatient || input.Cancel)
            {
                return;
            }

            // The payload opens its patient in the patient manager; that patient is registered.
            input.AssignPatient(_patientManager);
            _patientRegistrationManager.RegisterPatient(_patientManager.CurrentPatientModel);
        }
    }
}
