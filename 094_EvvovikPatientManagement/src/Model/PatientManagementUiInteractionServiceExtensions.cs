using System;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.PatientManagement.Model
{
    /// <summary>
    /// Further names under which the patient editor calls the <see cref="PatientManagementUiInteractionService"/>.
    /// </summary>
    public static class PatientManagementUiInteractionServiceExtensions
    {
        /// <summary>
        /// Runs the action; a failure is not passed on but shown to the user as a warning about the
        /// affected patient (see <see cref="PatientManagementUiInteractionService.ExecuteProtected"/>).
        /// </summary>
        public static void TaskWithWarningExecutor(this PatientManagementUiInteractionService uiInteractionService, Action action, IPatientModel affectedPatient)
        {
            if (uiInteractionService == null) throw new ArgumentNullException(nameof(uiInteractionService));

            uiInteractionService.ExecuteProtected(action, affectedPatient);
        }
    }
}
