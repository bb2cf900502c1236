using System.Collections.Generic;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Commands.Contracts;

namespace Evvovik.Business.Import.Contracts
{
    /// <summary>
    /// The view model of the <see cref="IPatientSelectionUi"/>
    /// </summary>
    public interface IPatientSelectionViewModel
    {
        /// <summary>
        /// Creates a new patient with the <see cref="PatientEditorViewModel"/> of this instance
        /// </summary>
        IOwsCommand CreatePatientCommand { get; }
        
        /// <summary>
        /// Command to cancel the hosting <see cref="IPatientSelectionUi"/>
        /// </summary>
        IOwsCommand CancelDialogCommand { get; }
        
        /// <summary>
        /// Command to select an existing patient in the <see cref="IPatientSelectionUi"/>
        /// </summary>
        IOwsUICommand SelectPatientCommand { get; }
 
        /// <summary>
        /// Flag to switch between a conflict view and a editor view
        /// i.e. <see cref="PatientEditorViewModel"/>
        /// </summary>
        bool InEditMode { get; set; }
        
        /// <summary>
        /// <c>true</c> if patients listed as unknown exist
        /// </summary>
        bool ContainsMediaWithMissingPatientInformation { get; }

        /// <summary>
        /// A list of file paths where no patient info could be found formatted for a single string
        /// </summary>
        string UnIdentifiedPatientFilePathesAsSingleString { get; }

        /// <summary>
        /// The selected <see cref="IPatientModel"/>
        /// </summary>
        IPatientModel SelectedPatient { get; }

        /// <summary>
        /// <see cref="IPatientEditorViewModel"/> to edit/create
        /// a new patient
        /// </summary>
        IPatientEditorViewModel PatientEditorViewModel { get; }

        /// <summary>
        /// List of <see cref="ImportItemStatus"/> to determine which patients exist
        /// </summary>
        IList<ImportItemStatus> ImportItemStatus { get; set; }

        /// <summary>
        /// <see cref="ImportItemStatus"/> and associated 
        /// File paths grouped by the patient state
        /// </summary>
        IEnumerable<ImportItemStatusDisplayClass> ImportItemStatusGroupedByPatients { get; }

        /// <summary>
        /// All patients found in the imported files
        /// </summary>
        List<PatientImportInfo> DistinctPatients { get; }

        /// <summary>
        /// All patients found in the imported files that already exist in the database
        /// </summary>
        List<PatientImportInfo> PatientsInDataBase { get; }

        /// <summary>
        /// All patients found in the imported files that do not exist in the database
        /// </summary>
        List<PatientImportInfo> PatientsNotInDataBase { get; }

        /// <summary>
        /// All patients found in the imported files that already exist in the database but are potential duplicates
        /// </summary>
        List<PatientImportInfo> PatientsInDatabaseBeingPotentialDuplicates { get; }

        /// <summary>
        /// Request the view model to cancel the edit mode 
        /// </summary>
        void DoCancelEditMode();

        /// <summary>
        /// Finish the whole process
        /// </summary>
        void ImportPatient(string firstName, string lastName);
    }
}
