using System;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;

namespace VelnoLin.Business.MediaManagement.Interaction
{
    /// <summary>
    /// The neutral interaction: no special tool is active. Setting it on a host ends whatever
    /// interaction was running there.
    /// </summary>
    public class NoSpecificInteraction : IInteraction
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
