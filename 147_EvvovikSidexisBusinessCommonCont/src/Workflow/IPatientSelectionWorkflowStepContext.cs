/*
 * Context contract for patient selection: it exposes the selected IPatientModel, shows selection
 * with or without a patient Guid, and has an OnClosed callback.
 */
using System;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public interface IPatientSelectionWorkflowStepContext
    {
        IPatientModel SelectedPatient { get; }

        void Show();

        void Show(Guid patientGuid);

        void OnClosed();
    }
}
