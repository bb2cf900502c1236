using System;
using System.ComponentModel;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Types;

namespace Evvovik.Business.PatientManagement.Contracts
{
    /// <summary>
    /// The model of the patient management screen: the selected, registered and edited patient
    /// and the commands on them. Raises PropertyChanged for its properties.
    /// </summary>
    public interface IPatientManagementModel : INotifyPropertyChanged, IClosable, IDisposable
    {
        IOwsUICommand OpenMediaSelectionPhaseCommand { get; }

        IOwsUICommand OpenAcquisitionPhaseCommand { get; }

        IOwsUICommand RegisterAndShowTimelineCommand { get; }

        IOwsUICommand RegisterAndGotoNextStepCommand { get; }

        IOwsUICommand NewPatientCommand { get; }

        IOwsUICommand DeletePatientCommand { get; }

        IOwsUICommand UndeletePatientCommand { get; }

        IOwsUICommand EditPatientCommand { get; }

        /// <summary>
        /// The registered patient; null while none is registered.
        /// </summary>
        IPatientModel CurrentPatient { get; }

        /// <summary>
        /// The patient selected in the list.
        /// </summary>
        IPatientModel SelectedPatient { get; set; }

        /// <summary>
        /// The patient in the editor (a new one has an empty Guid); null while none is edited.
        /// </summary>
        IPatientModel EditPatient { get; }

        /// <summary>
        /// True while the patient editor is open.
        /// </summary>
        bool IsInEditState { get; }

        /// <summary>
        /// Closes the editor without saving.
        /// </summary>
        void CancelPatientEdit();

        /// <summary>
        /// Saves <see cref="EditPatient"/> (creating it if it is new) and closes the editor.
        /// </summary>
        void SavePatient();
    }
}
