using System;
using System.ComponentModel;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Business.PatientManagement.Contracts
{
    /// <summary>
    /// The patient shown in the patient display panel: the registered patient, kept up to date
    /// when that patient is modified or saved. Raises PropertyChanged for <see cref="CurrentPatient"/>.
    /// </summary>
    public interface IPatientDisplayModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The registered patient; null while no patient is registered.
        /// </summary>
        IPatientModel CurrentPatient { get; }
    }
}
