using System;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;

namespace VelnoLin.Business.MediaManagement.Interaction
{
    /// <summary>
    /// Interaction of the endo layout's slices: a gesture starts in a mode (rotating the slice or
    /// moving the focus point by zoom), sends rotation requests while it lasts, and ends. Listeners
    /// read <see cref="EndoInteractionMode"/> on start and on finish to know which gesture it was.
    /// </summary>
    public class EndoLayoutInteraction : IInteraction
    {
        public enum EndoInteractionModeEnum
        {
            None,
            Rotation,
            Zoom
        }

        public event Action<IInteraction> InteractionStarted;

        public event Action<AxisRotationRequest> PerformInteraction;

        public event Action<IInteraction> InteractionFinished;

        /// <summary>The mode of the running gesture; <see cref="EndoInteractionModeEnum.None"/> between gestures.</summary>
        public EndoInteractionModeEnum EndoInteractionMode { get; private set; }

        /// <summary>Starts a gesture in <paramref name="mode"/>.</summary>
        public void Start(EndoInteractionModeEnum mode)
        {
            EndoInteractionMode = mode;
            InteractionStarted?.Invoke(this);
        }

        /// <summary>Passes a rotation request of the running gesture on to the listeners.</summary>
        public void Perform(AxisRotationRequest axisRotationRequest)
        {
            if (axisRotationRequest == null)
            {
                throw new ArgumentNullException(nameof(axisRotationRequest));
            }

            PerformInteraction?.Invoke(axisRotationRequest);
        }

        public void Cancel()
        {
            Finish();
        }

        /// <summary>
        /// Ends the gesture; listeners still see its mode while being notified.
        /// </summary>
        public void Finish()
        {
            InteractionFinished?.Invoke(this);
            EndoInteractionMode = EndoInteractionModeEnum.None;
        }
    }
}
