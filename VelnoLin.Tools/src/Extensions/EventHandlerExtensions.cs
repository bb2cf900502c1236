using System;

namespace VelnoLin.Tools.Extensions
{
    /// <summary>
    /// Raising events through their handler delegates.
    /// </summary>
    public static class EventHandlerExtensions
    {
        /// <summary>
        /// Invokes <paramref name="handler"/> when it has subscribers; does nothing when it is null.
        /// </summary>
        public static void RaiseEvent(this EventHandler handler, object sender, EventArgs args)
        {
            handler?.Invoke(sender, args);
        }
    }
}
