/*
 * Payload carrying one patient model, which it assigns to a patient manager as the current patient
 * and compares with other patients by Guid.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public class RegisterPatientModelPayload : RegisterPatientPayloadBase
    {
        private IPatientModel _patient;

        public RegisterPatientModelPayload(IPatientModel patient)
        {
            _patient = patient;
        }

        public override bool HasPatient { get => _patient != null; }

        public override void AssignPatient(IPatientManager patientManager)
        {
            patientManager.SetCurrentPatientModel(_patient);
        }

        public override bool Equals(IPatientModel patient)
        {
            if (!HasPatient)
            {
                // Without a patient, only a null argument counts as equal. With one, only the
                // Guids are compared, so two distinct objects with the same Guid match.
                return patient == null;
            }
            return patient != null && patient.Guid == _patient.Guid;
        }
    }
}
