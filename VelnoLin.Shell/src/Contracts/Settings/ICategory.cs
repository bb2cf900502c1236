namespace VelnoLin.Shell.Contracts.Settings
{
    /// <summary>
    /// One entry of a settings section, with up to three pages: for this station, for all stations
    /// and one without a scope.
    /// </summary>
    public interface ICategory
    {
        string Key { get; }

        string DisplayName { get; }

        int OrderHint { get; }

        /// <summary>
        /// Whether the pages are reset each time the category is opened again.
        /// </summary>
        bool ResetOnActivation { get; }

        IContent StationSpecificContent { get; set; }

        IContent GlobalContent { get; set; }

        IContent UndefinedContent { get; set; }
    }
}
