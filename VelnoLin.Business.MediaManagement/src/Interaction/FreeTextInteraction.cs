using System;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;

namespace VelnoLin.Business.MediaManagement.Interaction
{
    /// <summary>
    /// Interaction in which the user places a free text annotation on a frame. A placed text finishes it.
    /// </summary>
    public class FreeTextInteraction : IInteraction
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
