namespace VelnoLin.Shell.Contracts.Settings
{
    /// <summary>
    /// One settings page: its view and its state, saved or reset by the settings explorer.
    /// </summary>
    public interface IContent
    {
        /// <summary>
        /// The page's view; null while the page is not open.
        /// </summary>
        object View { get; }

        bool IsModified { get; set; }

        /// <summary>
        /// True while there is no validation error.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Null or empty while the settings are valid.
        /// </summary>
        string ValidationError { get; set; }

        bool IsRestartRequired { get; set; }

        void Save();

        void Reset();
    }
}
