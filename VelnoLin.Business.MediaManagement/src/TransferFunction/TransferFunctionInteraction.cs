using System;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;

namespace VelnoLin.Business.MediaManagement.Interaction
{
    /// <summary>
    /// Interaction of the transfer function editor: while it is set on a 3D frame, the frame is
    /// being edited through its transfer function. It stays active until it is finished or cancelled.
    /// </summary>
    public class TransferFunctionInteraction : IInteraction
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
