using System;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.Business.PatientManagement.Contracts
{
    /// <summary>
    /// Registers patients through the workflow and goes on to the next phase (timeline or
    /// acquisition); sets up the patient display panel.
    /// </summary>
    public interface IPatientManagement
    {
        /// <summary>
        /// Registers the patient of the Guid and shows the timeline; the display panel for
        /// <paramref name="patientDisplayModel"/> is set up first.
        /// </summary>
        void RegisterPatientAndShowTimeline(Guid patientGuid, IPatientDisplayModel patientDisplayModel);

        /// <summary>
        /// Registers the patient of the database key and shows the timeline; the display panel for
        /// <paramref name="patientDisplayModel"/> is set up first.
        /// </summary>
        void RegisterPatientAndShowTimeline(int patientId, IPatientDisplayModel patientDisplayModel);

        /// <summary>
        /// Creates and registers the patient display panel, if patient registration is allowed.
        /// </summary>
        void RegisterPatientDisplayView(IPatientDisplayModel displayModel);

        /// <summary>
        /// Registers the patient and goes on to media selection (the timeline).
        /// </summary>
        void RegisterPatientAndShowTimeline(IPatientModel patient);

        /// <summary>
        /// Registers the patient and goes on to device selection (the acquisition phase).
        /// </summary>
        void RegisterAndShowExposurePhase(IPatientModel patient);
    }
}
