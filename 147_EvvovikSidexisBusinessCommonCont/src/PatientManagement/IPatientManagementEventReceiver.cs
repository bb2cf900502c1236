/*
 * Two parameterless scroll events for the patient list, each with a Perform method named after it.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.PatientManagement
{
    public interface IPatientManagementEventReceiver
    {
        event Action PatientListScrollUpEvent;
        event Action PatientListScrollDownEvent;
        void PerformParientListScrollUpEvent();
        void PerformPatientListScrollDownEvent();
    }
}
