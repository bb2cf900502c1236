namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// Creates the application's shell window (a WPF <c>Window</c>), which the bootstrapper makes the main window.
    /// Registered by the configuration of the shell layer; processes without one start without a shell.
    /// </summary>
    public interface IShellFactory
    {
        /// <summary>
        /// A new shell window.
        /// </summary>
        object CreateShell();
    }
}
