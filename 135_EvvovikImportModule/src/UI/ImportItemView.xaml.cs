namespace Evvovik.ImportModule.UI
{
    /// <summary>
    /// Defines to which state the ImportItemView has switched to.
    /// </summary>
    public enum ImportState
    {
        /// <summary>
        /// offers an import action
        /// </summary>
        Import,

        /// <summary>
        /// offers an import action, displaying an when further details regardings actions are required
        /// </summary>
        ImportWithInfo,

        /// <summary>
        /// no play button available, only info
        /// </summary>
        NoImport,

        /// <summary>
        /// no play button available, only info and etc.
        /// </summary>
        NotImportable,

        /// <summary>
        /// no play button available, only info
        /// </summary>
        NoImportWithInfo,

        /// <summary>
        /// no play button available, only info, critical hint
        /// </summary>
        NoImportWithWarning
    }
}
