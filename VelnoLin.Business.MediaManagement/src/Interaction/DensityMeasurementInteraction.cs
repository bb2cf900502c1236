using System;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;

namespace VelnoLin.Business.MediaManagement.Interaction
{
    /// <summary>
    /// Interaction in which the user measures the density (gray value) of a frame's media at a point or region.
    /// A finished measurement finishes it.
    /// </summary>
    public class DensityMeasurementInteraction : IInteraction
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
