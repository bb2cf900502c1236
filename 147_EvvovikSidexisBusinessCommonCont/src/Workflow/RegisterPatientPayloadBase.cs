/*
 * Abstract registration payload whose subclasses decide patient presence, assign the patient
 * through a patient manager, and compare it with a patient model.
 */
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public abstract class RegisterPatientPayloadBase
    {
        public abstract bool HasPatient { get; }

        public bool Cancel { get; set; }

        public abstract void AssignPatient(IPatientManager patientManager);

        public abstract bool Equals(IPatientModel patient);
    }
}
