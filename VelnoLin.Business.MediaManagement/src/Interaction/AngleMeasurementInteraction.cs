using System;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;

namespace VelnoLin.Business.MediaManagement.Interaction
{
    /// <summary>
    /// Interaction in which the user measures an angle on a frame by placing its three points. A finished
    /// measurement finishes it.
    /// </summary>
    public class AngleMeasurementInteraction : IInteraction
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
