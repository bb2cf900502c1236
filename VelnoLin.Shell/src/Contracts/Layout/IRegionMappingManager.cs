namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// Knows what the shell's regions currently show.
    /// </summary>
    public interface IRegionMappingManager
    {
        /// <summary>
        /// True while a modal view (a dialog shown through the user input lock) covers the shell.
        /// </summary>
        bool HasModalContent { get; }
    }
}
