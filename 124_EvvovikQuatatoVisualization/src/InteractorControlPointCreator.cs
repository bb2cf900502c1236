/*
 * Private mouse-event tests and handlers that sort events by type, button and client-area position
 * into point-creation steps. Each precondition returns false for any other event type or button.
 * The handlers pass the work to the base class: the first point goes through AddNewPoint, and
 * finishing goes through Finish. Starting creation switches the scene's interaction context and
 * captures the mouse.
 */
using System.Windows;
using Evvovik.Quatato.Visualization.Cursors;
using System;
using VelnoLin.Tools;
using VelnoLin.Visualization;

namespace Evvovik.Quatato.Visualization
{
    public class InteractorControlPointCreator : InteractorControlPointCreatorBase
    {
        /// <summary>
        /// The base converts the canvas position to patient space at depth 0.5, stores it,
        /// refreshes the scenes and captures the mouse.
        /// </summary>
        private void AddFirstPoint(MouseEvent me)
        {
            AddNewPoint(me);
        }

        /// <summary>
        /// A move with no button held counts as hover only inside the client area; a drag, or a
        /// move outside the area, returns false.
        /// </summary>
        private bool HoverPrecondition(MouseEvent e)
        {
            if (e.Type == MouseEventType.MouseMove && e.Button == MouseButtonType.None)
            {
                return this.IsInClientArea(e.ToPoint());
            }

            return false;
        }

        /// <summary>
        /// The reverse of the creation test: a left press counts here only when it lands outside
        /// the client area.
        /// </summary>
        private bool OutsideClickPrecondition(MouseEvent e)
        {
            if (e.Type == MouseEventType.MouseDown && e.Button == MouseButtonType.Left)
            {
                return !this.IsInClientArea(e.ToPoint());
            }

            return false;
        }

        /// <summary>
        /// The event is not used; the base Finish never reads its argument, so null is passed.
        /// </summary>
        private void HandlePointFinishing(MouseEvent e)
        {
            Finish(null);
        }

        private bool PointCreationPrecondition(MouseEvent e)
        {
            if (e.Type == MouseEventType.MouseDown && e.Button == MouseButtonType.Left)
            {
                return this.IsInClientArea(e.ToPoint());
            }

            return false;
        }

        private void HandlePointCreation(MouseEvent e)
        {
            // Only the context changes and the mouse is captured; no point is added at this step.
            base.MyScene.Interaction.Context.Current = InteractionContexts.CreateObjectContext;
            CaptureMouse();
        }

        private bool LeftPointMovePrecondition(MouseEvent e)
        {
            if (e.Type == MouseEventType.MouseMove && e.Button == MouseButtonType.Left)
            {
                return this.IsInClientArea(e.ToPoint());
            }

            return false;
        }

        /// <summary>
        /// Same as the left-drag test, but it also requires an incomplete creator, so once
        /// IsComplete is true a drag no longer positions the point.
        /// </summary>
        private bool PointPositioningPrecondition(MouseEvent e)
        {
            if (e.Type == MouseEventType.MouseMove && e.Button == MouseButtonType.Left && this.IsInClientArea(e.ToPoint()))
            {
                return !PointCreator.IsComplete;
            }

            return false;
        }
    }
}
