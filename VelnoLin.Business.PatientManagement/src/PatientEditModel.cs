using System;
using System.Collections.Generic;
using System.IO;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;

namespace VelnoLin.Business.PatientManagement
{
    /// <summary>
    /// The values of a patient being edited, kept apart from the stored patient until
    /// <see cref="IPatientManager.CreateOrUpdate"/> saves them. Each value knows whether it was
    /// changed since the edit model was initialized.
    /// </summary>
    public class PatientEditModel : IPatientEditModel
    {
        private readonly Func<IUserModel, IUserEditModel> _toUserEditModel;

        /// <param name="toUserEditModel">The edit model of a user (may be null: the attending doctor is not taken over).</param>
        public PatientEditModel(Func<IUserModel, IUserEditModel> toUserEditModel = null)
        {
            _toUserEditModel = toUserEditModel;
        }

        /// <summary>
        /// The stored patient the values were taken from; <see cref="Guid.Empty"/> for a new patient.
        /// </summary>
        public Guid PatientGuid { get; private set; }

        public IPatientEditModel.IEditableValue<string> FirstName { get; } = new EditableValue<string>();

        public IPatientEditModel.IEditableValue<string> LastName { get; } = new EditableValue<string>();

        public IPatientEditModel.IEditableValue<DateTime?> BirthDate { get; } = new EditableValue<DateTime?>();

        public IPatientEditModel.IEditableValue<string> CardId { get; } = new EditableValue<string>();

        public IPatientEditModel.IEditableValue<bool> IsCardIdExternal { get; } = new EditableValue<bool>();

        public IPatientEditModel.IEditableValue<IUserEditModel> AttendingDoctor { get; } = new EditableValue<IUserEditModel>();

        public IPatientEditModel.IEditableValue<Sex> Gender { get; } = new EditableValue<Sex>();

        public IPatientEditModel.IEditableValue<string> BirthPlace { get; } = new EditableValue<string>();

        public IPatientEditModel.IEditableValue<string> InsuranceNumber { get; } = new EditableValue<string>();

        public IPatientEditModel.IEditableValue<MemoryStream> PatientImage { get; } = new EditableValue<MemoryStream>();

        public void InitializeFrom(IPatientModel patient)
        {
            if (patient == null) throw new ArgumentNullException(nameof(patient));

            PatientGuid = patient.Guid;
            Reset(FirstName, patient.FirstName);
            Reset(LastName, patient.LastName);
            Reset(BirthDate, patient.BirthDate);
            Reset(CardId, patient.CardId);
            Reset(IsCardIdExternal, patient.IsCardIdExternal);
            Reset(Gender, patient.Sex);
            Reset(BirthPlace, patient.Birthplace);
            Reset(InsuranceNumber, patient.InsuranceNumber);
            Reset(PatientImage, patient.GetHasPatientImage() ? patient.GetPatientImage() : null);

            var doctor = patient.TryGetAttendingDoctor();
            Reset(AttendingDoctor, doctor != null && _toUserEditModel != null ? _toUserEditModel(doctor) : null);
        }

        /// <summary>
        /// True if the value was set to something else than it was initialized with.
        /// </summary>
        internal static bool IsChanged<T>(IPatientEditModel.IEditableValue<T> value)
        {
            return !(value is EditableValue<T> editableValue) || editableValue.IsChanged;
        }

        private static void Reset<T>(IPatientEditModel.IEditableValue<T> value, T initialValue)
        {
            ((EditableValue<T>)value).Reset(initialValue);
        }

        private sealed class EditableValue<T> : IPatientEditModel.IEditableValue<T>, VelnoLin.Tools.IChangeTrackerContainer
        {
            private T _initialValue;
            private T _value;

            public bool IsChanged => !EqualityComparer<T>.Default.Equals(_value, _initialValue);

            public T Get() => _value;

            public void Set(T value) => _value = value;

            public void Reset(T initialValue)
            {
                _initialValue = initialValue;
                _value = initialValue;
            }
        }
    }
}
