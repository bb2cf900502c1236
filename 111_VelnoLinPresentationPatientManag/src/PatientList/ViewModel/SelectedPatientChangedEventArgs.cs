/*
 * Event data for SelectionChanged, holding the new and the previous selection, both set at
 * construction.
 */
using System;
using VelnoLin.Business.PatientManagement.Contracts;

namespace VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel
{
    public sealed class SelectedPatientChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The new selection comes first and the old one second; swapping them would invert the
        /// change that handlers see.
        /// </summary>
        public SelectedPatientChangedEventArgs(IPatientModel newSelection, IPatientModel oldSelection)
        {
            NewSelection = newSelection;
            OldSelection = oldSelection;
        }
        public IPatientModel NewSelection { get; }
        public IPatientModel OldSelection { get; }
    }
}
