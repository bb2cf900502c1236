namespace VelnoLin.Presentation.Shell.Contracts
{
    /// <summary>
    /// Properties of the running application's shell (main window), registered in the container once the shell is shown.
    /// </summary>
    public interface IShellProperties
    {
        /// <summary>
        /// The window handle of the shell's main window, as text (decimal).
        /// </summary>
        string Hwnd { get; }
    }
}
