using System;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;

namespace VelnoLin.Business.MediaManagement.Interaction
{
    /// <summary>
    /// An interaction that shows its own cursor over the frame while it is active; the subclass
    /// names the cursor. Like the other interactions it stays active until it is finished or
    /// cancelled.
    /// </summary>
    public abstract class CustomInteraction : IInteraction
    {
        public event Action<IInteraction> InteractionFinished;

        /// <summary>
        /// Gets the cursor shown while this interaction is active.
        /// </summary>
        public abstract Cursor CustomCursor();

        public void Cancel()
        {
            Finish();
        }

        public void Finish()
        {
            InteractionFinished?.Invoke(this);
        }
    }
}
