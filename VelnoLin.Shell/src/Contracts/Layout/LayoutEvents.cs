using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// Events the layout manager and the toolbars publish.
    /// </summary>
    public static class LayoutEvents
    {
        /// <summary>
        /// Published with the new current workspace view (null when none is left).
        /// </summary>
        public class WorkspaceChangedEvent : OwsCompositePresentationEvent<LayoutableView>
        {
        }

        /// <summary>
        /// Published with each view that is registered.
        /// </summary>
        public class ViewRegisteredEvent : OwsCompositePresentationEvent<LayoutableView>
        {
        }

        /// <summary>
        /// Published to lock (hide) or unlock the toolbars.
        /// </summary>
        public class LockToolbarsEvent : OwsCompositePresentationEvent<LockToolbarsEventArguments>
        {
        }

        public class LockToolbarsEventArguments
        {
            public bool IsLocked { get; set; }
        }
    }
}
