using System;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;

namespace VelnoLin.Business.MediaManagement.Interaction
{
    /// <summary>
    /// Interaction of the grayscale editor: while it is set on a frame, the frame highlights the
    /// areas whose gray values fall outside the window being edited (the cut areas). It stays active
    /// until it is finished or cancelled.
    /// </summary>
    public class GrayscaleInteraction : IInteraction
    {
        public event Action<IInteraction> InteractionFinished;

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
