using System;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Presentation.PatientManagement.Contracts
{
    /// <summary>
    /// A patient list to choose a patient from (for example as a step of moving media).
    /// </summary>
    public interface IPatientListSelectionViewModel
    {
        /// <summary>
        /// Raised after <see cref="SelectedPatient"/> changed.
        /// </summary>
        event EventHandler SelectedItemChanged;

        /// <summary>
        /// Raised when the user confirms a patient of the list (the payload).
        /// </summary>
        event EventHandler<IPatientModel> RegisterPatientRequested;

        IPatientModel SelectedPatient { get; set; }

        /// <summary>
        /// Whether patients marked deleted are listed (null: as configured).
        /// </summary>
        bool? IncludeDeleted { get; set; }
    }
}
