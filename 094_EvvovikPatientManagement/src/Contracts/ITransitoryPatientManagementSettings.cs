/*
 * Contract for patient-management settings with two read-write values, each paired with an event
 * whose arguments are typed to that value.
 */
using VelnoLin.Tools.EventArguments;
using System;

namespace Evvovik.PatientManagement.Contracts;

public interface ITransitoryPatientManagementSettings
{
    event EventHandler<OwsValueChangedEventArgs<bool>>? ShowDeletedPatientsChanged;

    event EventHandler<OwsValueChangedEventArgs<Guid?>>? PreselectedDoctorChanged;

    bool ShowDeletedPatients { get; set; }

    /// <summary>
    /// Nullable, so null is a permitted value.
    /// </summary>
    Guid? PreselectedDoctor { get; set; }
}
