using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;

namespace Evvovik.Presentation.Imaging3D.Tools.Behaviors
{
    /// <summary>
    /// Controller to sync two or more <see cref="FullSizeViewBehavior"/> in its group.
    /// </summary>
    /// <seealso cref="System.Windows.Interactivity.Behavior{System.Windows.FrameworkElement}" />
    public class FullSizeViewControllerBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Each behavior appears at most once; Register ignores duplicates and Unregister ignores
        /// unknown entries, so repeated Loaded/Unloaded cycles never add or throw.
        /// </summary>
        private readonly List<FullSizeViewBehavior> _registeredBehaviours = new List<FullSizeViewBehavior>();

        /// <summary>
        /// A property that tells whether the inspectors were originally visible in 3d inspector all views, in order to preserve the state.
        /// </summary>
        public bool? InspectorVisibleState { get; set; }

        /// <summary>
        /// All registered behaviors in the group.
        /// </summary>
        private List<FullSizeViewBehavior> RegisteredBehaviours => _registeredBehaviours;

        /// <summary>
        /// Registers a <see cref="FullSizeViewBehavior"/> to the group.
        /// </summary>
        /// <param name="behavior">The behavior.</param>
        public void Register(FullSizeViewBehavior behavior)
        {
            // Register runs both from the Loaded handler and when the controller property changes,
            // so the same behavior can arrive twice.
            if (RegisteredBehaviours.Contains(behavior)) return;
            RegisteredBehaviours.Add(behavior);
        }

        /// <summary>
        /// Unregisters a <see cref="FullSizeViewBehavior"/> from the group.
        /// </summary>
        /// <param name="behavior">The behavior.</param>
        public void Unregister(FullSizeViewBehavior behavior)
        {
            if (RegisteredBehaviours.Contains(behavior))
            {
                RegisteredBehaviours.Remove(behavior);
            }
        }

        /// <summary>
        /// Notifies all group members of the change.
        /// </summary>
        public void Notify(FullSizeViewBehavior behavior)
        {
            // The initiator is skipped because it is about to maximize itself; every other member
            // only hides its restore button.
            foreach (var registeredBehaviour in RegisteredBehaviours)
            {
                // do not notify behavior which has initiated the notification
                if (registeredBehaviour == behavior) continue;
                // Unregistering inside this callback would modify the list during enumeration and
                // throw.
                registeredBehaviour.OnGroupStateChanged();
            }
        }
    }
}
