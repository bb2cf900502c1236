/*
 * Holds the current interaction context and notifies subscribers whenever it is assigned.
 */
using System;

namespace Evvovik.Quatato.Visualization
{
    public class SharedInteractionContext
    {
        private InteractionContext _currentContext;


        public InteractionContext Current
        {
            get
            {
                return _currentContext;
            }
            set
            {
                // Raised on every assignment, even when the value does not change.
                _currentContext = value;
                // Copied to a local first, so an unsubscribe between the check and the call cannot
                // leave a null delegate to invoke.
                EventHandler handler = InteractionContextChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        public SharedInteractionContext(InteractionContext initialContext)
        {
            // Goes through the setter, but no handler can be subscribed yet, so nothing is
            // notified.
            Current = initialContext;
        }

        public event EventHandler InteractionContextChanged;
    }
}
