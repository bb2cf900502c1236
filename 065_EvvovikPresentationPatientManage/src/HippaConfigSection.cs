namespace Evvovik.Presentation.PatientManagement
{
    /// <summary>
    /// Configuration section constants.
    /// </summary>
    internal enum HippaConfigSection
    {
        /// <summary>
        /// The explicit value identifies the section. Changing it points the key at a different
        /// section.
        /// </summary>
        UiWorkspaceSelect_Patient = 17
    }
}
