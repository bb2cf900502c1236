using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    /// <summary>
    /// Published when another patient is registered (or the registered one is deregistered).
    /// </summary>
    public class PatientRegistrationChangedEvent : OwsCompositePresentationEvent<PatientRegistrationChangedEventArgs>
    {
    }

    /// <summary>
    /// Published when the data of a patient was changed; the payload is the changed patient.
    /// </summary>
    public class PatientModifiedEvent : OwsCompositePresentationEvent<IPatientModel>
    {
    }

    /// <summary>
    /// Published when a patient was saved; the payload is the saved patient.
    /// </summary>
    public class PatientSavedEvent : OwsCompositePresentationEvent<IPatientModel>
    {
    }

    /// <summary>
    /// A patient as stored before an edit was saved, and as edited.
    /// </summary>
    public class UpdatedPatient
    {
        public UpdatedPatient(IPatientModel storedPatient, IPatientModel editedPatient)
        {
            StoredPatient = storedPatient;
            EditedPatient = editedPatient;
        }

        /// <summary>
        /// The patient as read from the store just before the edit was saved.
        /// </summary>
        public IPatientModel StoredPatient { get; }

        /// <summary>
        /// The patient as edited and saved.
        /// </summary>
        public IPatientModel EditedPatient { get; }

        /// <summary>
        /// The patient before the update (<see cref="StoredPatient"/>).
        /// </summary>
        public IPatientModel OldModel => StoredPatient;

        /// <summary>
        /// The patient after the update (<see cref="EditedPatient"/>).
        /// </summary>
        public IPatientModel NewModel => EditedPatient;
    }

    /// <summary>
    /// Published after an edited patient was saved.
    /// </summary>
    public class PatientUpdatedEvent : OwsCompositePresentationEvent<UpdatedPatient>
    {
    }
}
