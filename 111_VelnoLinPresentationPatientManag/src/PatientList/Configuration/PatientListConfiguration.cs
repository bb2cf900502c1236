namespace VelnoLin.Presentation.PatientManagement.PatientList.Configuration
{
    /// <summary>
    /// The view classes a patient list is initialized with; each class keeps its own column,
    /// sort and filter settings.
    /// </summary>
    public static class PatientListConfiguration
    {
        /// <summary>
        /// The patient list of the patient management screen.
        /// </summary>
        public const string MAIN_VIEW_CLASS = "PatientManagement";

        /// <summary>
        /// The patient list of the import and move-media dialogs.
        /// </summary>
        public const string IMPORT_VIEW_CLASS = "PatientImport";
    }
}
