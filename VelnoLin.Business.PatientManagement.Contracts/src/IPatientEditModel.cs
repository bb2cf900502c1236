using System;
using System.IO;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    /// <summary>
    /// A patient being edited: each value is read with Get and changed with Set, and the changes
    /// are kept apart from the stored patient until saved.
    /// </summary>
    public interface IPatientEditModel
    {
        IEditableValue<string> FirstName { get; }

        IEditableValue<string> LastName { get; }

        IEditableValue<DateTime?> BirthDate { get; }

        IEditableValue<string> CardId { get; }

        IEditableValue<bool> IsCardIdExternal { get; }

        IEditableValue<IUserEditModel> AttendingDoctor { get; }

        IEditableValue<Sex> Gender { get; }

        IEditableValue<string> BirthPlace { get; }

        IEditableValue<string> InsuranceNumber { get; }

        /// <summary>
        /// The patient's photo as encoded image data (null: none).
        /// </summary>
        IEditableValue<MemoryStream> PatientImage { get; }

        /// <summary>
        /// Takes all values from <paramref name="patient"/>, which then count as unchanged.
        /// </summary>
        void InitializeFrom(IPatientModel patient);

        /// <summary>
        /// One value of the patient being edited.
        /// </summary>
        public interface IEditableValue<T>
        {
            T Get();

            void Set(T value);
        }
    }
}
