using System;
using VelnoLin.Business.UserManagement.Contracts;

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
