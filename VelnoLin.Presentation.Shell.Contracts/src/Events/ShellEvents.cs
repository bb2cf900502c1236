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
    }
}
