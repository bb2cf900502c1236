using System.Windows;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;

namespace VelnoLin.Presentation.Model.Interaction
{
    /// <summary>
    /// The base of the interactors of a media frame: the frame view model hands its user input
    /// (positions in frame pixels) to its interactors, lowest priority value first, until one
    /// handles it. By default an interactor handles nothing.
    /// </summary>
    public abstract class InteractorBase : IInteractor
    {
        protected InteractorBase(PriorityInfo priority)
        {
            Priority = priority;
        }

        public PriorityInfo Priority { get; }

        /// <summary>Called after the interactor was added to <paramref name="frame"/>.</summary>
        public virtual void OnAdded(IMediaFrameViewModel frame)
        {
        }

        /// <summary>Called after the interactor was removed from <paramref name="frame"/>.</summary>
        public virtual void OnRemoved(IMediaFrameViewModel frame)
        {
        }

        /// <summary>A turn of the mouse wheel by <paramref name="delta"/> (120 a notch) at <paramref name="position"/>; returns whether it was handled.</summary>
        public virtual bool OnMouseWheel(Point position, int delta)
        {
            return false;
        }

        /// <summary>A press of the left mouse button at <paramref name="position"/>; returns whether it was handled.</summary>
        public virtual bool OnMouseLeftButtonDown(Point position, int clickCount)
        {
            return false;
        }

        public override string ToString() => $"{GetType().Name} ({Priority})";
    }
}
