using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Tools.Extensions.Events.Contracts
{
    /// <summary>
    /// Events of the help.
    /// </summary>
    public static class HelpEvents
    {
        /// <summary>
        /// The list of the global help entries has changed, so menus listing them refill. No payload.
        /// </summary>
        public class GlobalHelpListChangedEvent : OwsCompositePresentationEvent<object>
        {
        }
    }

    /// <summary>
    /// A help entry has been opened. The payload names the help or is empty.
    /// </summary>
    public class HelpOpenedEvent : OwsCompositePresentationEvent<string>
    {
    }
}
