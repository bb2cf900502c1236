using System;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;

namespace VelnoLin.Business.MediaManagement.Interaction
{
    /// <summary>
    /// The interaction of a 3D frame while the CAD/CAM (STL) mesh editor is open: the user works on
    /// the case's meshes (selects, turns them) instead of measuring or drawing. It runs until it is
    /// finished or cancelled.
    /// </summary>
    public class STLEditorInteraction : IInteraction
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
