using System.Windows.Media;

namespace VelnoLin.Tools
{
    /// <summary>
    /// What the shell shows of the running application; set by the application module at start-up.
    /// </summary>
    public static class ShellApplicationInfo
    {
        /// <summary>
        /// The application's logo (window and task bar icon); null until the application sets it.
        /// </summary>
        public static ImageSource Logo { get; set; }
    }
}
