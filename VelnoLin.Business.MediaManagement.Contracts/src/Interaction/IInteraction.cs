using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Interaction
{
    /// <summary>
    /// A user interaction (measuring, drawing, adjusting, ...) active on a frame or workspace.
    /// </summary>
    public interface IInteraction
    {
        event Action<IInteraction> InteractionFinished;

        void Cancel();

        void Finish();
    }
}
