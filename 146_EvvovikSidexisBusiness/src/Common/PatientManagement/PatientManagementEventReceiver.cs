/*
 * Passes patient-list scroll requests on as events: each Perform method raises its matching event.
 * Both events start with an empty handler, so raising them without subscribers does nothing.
 */
using System;
using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;

namespace Evvovik.Sidexis.Business.Common.PatientManagement
{
    public class PatientManagementEventReceiver : IPatientManagementEventReceiver
    {
        public event Action PatientListScrollUpEvent = () => { };
        public event Action PatientListScrollDownEvent = () => { };

        public void PerformParientListScrollUpEvent()
        {
            PatientListScrollUpEvent?.Invoke();
        }

        public void PerformPatientListScrollDownEvent()
        {
            PatientListScrollDownEvent?.Invoke();
        }
    }
}
