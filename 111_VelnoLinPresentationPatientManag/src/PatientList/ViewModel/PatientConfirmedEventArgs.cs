/*
 * Event data for PatientConfirmed, carrying the confirmed patient set at construction; Patient has
 * no setter, so handlers cannot replace it.
 */
using System;
using VelnoLin.Business.PatientManagement.Contracts;

namespace VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel
{
    public sealed class PatientConfirmedEventArgs : EventArgs
    {
        public PatientConfirmedEventArgs(IPatientModel patient)
        {
            Patient = patient;
        }
        public IPatientModel Patient { get; }
    }
}
