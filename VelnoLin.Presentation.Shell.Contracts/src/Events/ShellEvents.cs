using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Presentation.Shell.Contracts.Events
{
    /// <summary>
    /// Events published to the shell.
    /// </summary>
    public static class ShellEvents
    {
        /// <summary>
        /// Asks the shell to close the application.
        /// </summary>
        public class AppCloseRequest : OwsCompositePresentationEvent<AppCloseEventPayload>
        {
        }

        /// <summary>
        /// Asks the shell to show itself as a normal window (true) or full screen (false).
        /// </summary>
        public class WindowModeChangeEvent : OwsCompositePresentationEvent<bool>
        {
        }
    }
}
