using System;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;

namespace VelnoLin.Business.MediaManagement.Interaction
{
    /// <summary>
    /// Interaction in which the user draws free lines on a frame. Each drawn line finishes it, yet
    /// the host keeps it active, so that several lines can be drawn one after another.
    /// </summary>
    public class FreeLineDrawingInteraction : IInteraction
    {
        public event Action<IInteraction> InteractionFinished;

        public void Cancel()
        {
            InteractionFinished?.Invoke(this);
        }

        public void Finish()
        {
            InteractionFinished?.Invoke(this);
        }
    }
}
