namespace VelnoLin.Shell.Contracts.Settings
{
    /// <summary>
    /// A view that names the settings section to open first when the settings are opened from it.
    /// </summary>
    public interface IPreferredSettings
    {
        /// <summary>
        /// The key of the preferred settings section.
        /// </summary>
        string PreferredCategory();
    }
}
