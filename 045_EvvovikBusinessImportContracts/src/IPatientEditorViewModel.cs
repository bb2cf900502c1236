using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools;

namespace Evvovik.Business.Import.Contracts
{
    /// <summary>
    /// View-Model for the patient editor that is shown after pressing the edit button in the import window
    /// </summary>
    public interface IPatientEditorViewModel
    {
        /// <summary>
        /// first name of the patient
        /// </summary>
        string FirstName { get; set; }

        /// <summary>
        /// last name of the patient
        /// </summary>
        string LastName { get; set; }

        /// <summary>
        /// The patient birthdate
        /// </summary>
        DateTime? BirthDate { get; set; }

        /// <summary>
        /// sets <see cref="BirthDate"/> as well as <see cref="IsEditingBirthDate"/>
        /// </summary>
        string BirthDateText { get; set; }

        /// <summary>
        /// <see cref="Sex"/> of the patient
        /// </summary>
        Sex Sex { get; set; }

        /// <summary>
        /// place of birth of the patient
        /// </summary>
        string Birthplace { get; set; }
        /// <summary>
        /// insurance number of the patient
        /// </summary>
        string InsuranceNumber { get; set; }

        /// <summary>
        /// card id of the patient
        /// </summary>
        string CardId { get; set; }

        /// <summary>
        /// Has no doc comment of its own. It sits beside CardId and is read and written separately
        /// from it.
        /// </summary>
        bool IsCardIdExternal { get; set; }
    
        /// <summary>
        /// <see cref="IUserModel"/> of the attending doctor
        /// </summary>
        IUserModel AttendingDoctorModel { get; set; }

        /// <summary>
        /// list of available
        /// <see cref="IUserModel"/>s
        /// </summary>
        ReadOnlyObservableCollection<IUserModel> DoctorModelList { get; }

        /// <summary>
        /// patient image
        /// </summary>
        ImageSource PatientImage { get; set; }

        /// <summary>
        /// enables editing of <see cref="BirthDateText"/>
        /// </summary>
        bool IsEditingBirthDate { get; set; }

        /// <summary>
        /// dummy image displayed as background of <see cref="PatientImage"/>
        /// </summary>
        ImageSource DummyImage { get; }

        #region Commands

        /// <summary>
        /// command to delete a <see cref="PatientImage"/>
        /// </summary>
        IOwsUICommand DeleteImageCommand { get; }

        /// <summary>
        /// command to save the currently edited patient
        /// </summary>
        ICommand SaveCommand { get; }

        /// <summary>
        /// <see cref="ICommand"/> to cancel the edit operation
        /// </summary>
        ICommand CancelCommand { get; }

        /// <summary>
        /// <see cref="IOwsUICommand"/> for the add image command
        /// </summary>
        IOwsUICommand AddImageCommand { get; }

        #endregion Commands

        /// <summary>
        /// flag to enable the save button
        /// </summary>
        bool SaveEnabled { get; set; }

        /// <summary>
        /// string resembling an error to the user, i.e. displayed in the UI
        /// </summary>
        string Error { get; }

        /// <summary>
        /// error message for the given property name
        /// </summary>
        string this[string columnName] { get; }

        /// <summary>
        /// string resembling an error connected to the global editing to the user, 
        /// i.e. displayed in the UI
        /// </summary>
        string GlobalErrorString { get; set; }

        /// <summary>
        /// string resembling an information connected to the global editing of the user, 
        /// i.e. displayed in the UI
        /// </summary>
        string GlobalInfoString { get; set; }

        /// <summary>
        /// Sets all patient data to zero
        /// </summary>
        void ClearPatientData();
    }
}
