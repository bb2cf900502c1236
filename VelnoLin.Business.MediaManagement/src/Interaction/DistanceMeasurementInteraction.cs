using System;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;

namespace VelnoLin.Business.MediaManagement.Interaction
{
    /// <summary>
    /// Interaction in which the user measures a distance on a frame by placing its points. A finished measurement
    /// finishes it.
    /// </summary>
    public class DistanceMeasurementInteraction : IInteraction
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
