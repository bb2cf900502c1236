namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Phases inside the main workflow.
    /// </summary>
    public enum MainWorkflowPhases
    {
        /// <summary>
        /// No main phase: the step shown is outside the phases below.
        /// </summary>
        NoPhase = 0,

        /// <summary>
        /// This is the home phase which is displayed after app startup.
        /// It allows users to enter a patient case and proceed to the next phases.
        /// </summary>
        HOME_PHASE = 1, 
        
        /// <summary>
        /// Overview of exposures realized in the past.
        /// </summary>
        PATIENTS_PHASE , 

        /// <summary>
        /// Examination workflow. Allows examination selection and provides options for review and exposure.
        /// </summary>
        EXAMINATION_PHASE,

        /// <summary>
        /// Allows the exposure and provides options for post-processing and review.
        /// </summary>
        EXPOSURE_PHASE = 5, 

        /// <summary>
        /// Allows post-processing of images.
        /// </summary>
        OUTPUT_PHASE = 4, 
 
        /// <summary>
        /// Allows review of images and further treatment planning.
        /// </summary>
        PLAN_AND_TREAT_PHASE = 6
    }
}
