namespace Evvovik.Api.Common.V2.Settings
{
    /// <summary>
    /// Represents the controller for the content of a settings category.
    /// </summary>
    public interface ISettingsContentController
    {
        /// <summary>
        /// Updates the modification and validation state of the content.
        /// </summary>
        /// <param name="isModified">True if the content was modified.</param>
        /// <param name="isValid">True if the content is valid.</param>
        void UpdateState(bool isModified, bool isValid);

        /// <summary>
        /// Saves the content if it was modified and closes it.
        /// </summary>
        void SaveIfModifiedAndClose();
    }
}
