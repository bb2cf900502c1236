using System;
using VelnoLin.Business.PatientManagement.Contracts.Events;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    /// <summary>
    /// Keeps the registered patient, the one the station works on.
    /// </summary>
    public interface IPatientRegistrationManager
    {
        /// <summary>
        /// The registered patient, or null.
        /// </summary>
        IPatientModel RegisteredPatient { get; }

        /// <summary>
        /// True if the patient (null: no patient) can be registered now.
        /// </summary>
        bool CanRegisterPatient(IPatientModel patientModel);

        /// <summary>
        /// Registers the patient (null: deregisters the registered one).
        /// </summary>
        void RegisterPatient(IPatientModel patientModel);

        event Action<PatientRegistrationChangedEventArgs> PatientRegistrationChanged;
    }
}
