/*
 * Base for interactors that move an IMovable within a Scene. It holds an ISelectable that is set
 * from outside, and it offers empty virtual hooks that subclasses may override for the start and
 * finish of an interaction.
 */
using System.Windows;
using Evvovik.Quatato.Visualization.SceneModelInterfaces;

namespace Evvovik.Quatato.Visualization
{
    public abstract partial class InteractorMovableBase : Interactor<Scene>
    {
        public ISelectable Selectable { get; set; }

        protected IMovable Movable { get; set; }

        protected virtual void OnInteractionStarted(
            MouseEvent mouseEvent)
        {
        }

        protected virtual void OnInteractionFinished(
            MouseEvent mouseEvent)
        {
        }

        /// <summary>
        /// Takes the mouse event's X and Y as a 2D Point and defers to the Point overload, so the
        /// move check depends on screen position alone.
        /// </summary>
        protected virtual bool CanMoveTo(
            MouseEvent me)
        {
            return CanMoveTo(new Point(me.X, me.Y));
        }
    }
}
