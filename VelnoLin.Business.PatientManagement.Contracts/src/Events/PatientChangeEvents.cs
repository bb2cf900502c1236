using System;
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.PatientManagement.Contracts.Events
{
    /// <summary>
    /// The image of a patient was changed or removed.
    /// </summary>
    public class PatientImageChangedEventArgs : EventArgs
    {
        public PatientImageChangedEventArgs(Guid patientGuid)
        {
            PatientGuid = patientGuid;
        }

        /// <summary>
        /// The patient whose image changed.
        /// </summary>
        public Guid PatientGuid { get; }
    }

    /// <summary>
    /// Published when the image of a patient was changed or removed.
    /// </summary>
    public class PatientImageChangedEvent : OwsCompositePresentationEvent<PatientImageChangedEventArgs>
    {
    }

    /// <summary>
    /// A new patient was created.
    /// </summary>
    public class PatientCreatedEventArgs : EventArgs
    {
        public PatientCreatedEventArgs(IPatientModel createdModel)
        {
            CreatedModel = createdModel;
        }

        /// <summary>
        /// The created patient.
        /// </summary>
        public IPatientModel CreatedModel { get; }
    }

    /// <summary>
    /// The data of the registered patient was updated (the registration itself stays).
    /// </summary>
    public class PatientRegistrationUpdatedEventArgs : EventArgs
    {
        public PatientRegistrationUpdatedEventArgs(IPatientModel newModel)
        {
            NewModel = newModel;
        }

        /// <summary>
        /// The registered patient as updated.
        /// </summary>
        public IPatientModel NewModel { get; }
    }

    /// <summary>
    /// Published when the data of the registered patient was updated.
    /// </summary>
    public class PatientRegistrationUpdatedEvent : OwsCompositePresentationEvent<PatientRegistrationUpdatedEventArgs>
    {
    }

    /// <summary>
    /// One patient change of a bulk change: a creation (no old model), an update (both) or a
    /// removal (no new model). The models are read on first use.
    /// </summary>
    public class PatientBulkChange
    {
        public PatientBulkChange(Guid id, Lazy<IPatientModel> oldModel, Lazy<IPatientModel> newModel)
        {
            Id = id;
            OldModel = oldModel;
            NewModel = newModel;
        }

        /// <summary>
        /// The changed patient's Guid.
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// The patient before the change; null for a creation.
        /// </summary>
        public Lazy<IPatientModel> OldModel { get; }

        /// <summary>
        /// The patient after the change; null for a removal.
        /// </summary>
        public Lazy<IPatientModel> NewModel { get; }
    }

    /// <summary>
    /// Many patients were changed at once (e.g. by an import or a synchronization).
    /// </summary>
    public class PatientBulkChangeEventArgs : EventArgs
    {
        public PatientBulkChangeEventArgs(IReadOnlyList<PatientBulkChange> changes)
        {
            Changes = changes ?? Array.Empty<PatientBulkChange>();
        }

        /// <summary>
        /// The changes in the order they were made.
        /// </summary>
        public IReadOnlyList<PatientBulkChange> Changes { get; }
    }

    /// <summary>
    /// Published when many patients were changed at once.
    /// </summary>
    public class PatientBulkChangeEvent : OwsCompositePresentationEvent<PatientBulkChangeEventArgs>
    {
    }
}
