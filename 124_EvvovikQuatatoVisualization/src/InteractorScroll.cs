/*
 * Handles mouse and keyboard input for a 2D slice scene by moving a focus-point model.
 * SetupInteraction builds a state machine that routes events to the private handlers. A secondary
 * press enters the scroll state, and vertical mouse motion then scrolls by the Y change since the
 * last event. A secondary release ends the scroll and returns to the initial state, and an Up or
 * Down key-up scrolls by a fixed step. A primary press jumps the focus point to the clicked
 * position. _lastPos is the shared state: BeginScroll must record it before the first Scroll.
 */
#region Using

using System;
using System.Windows;
using System.Windows.Input;

#endregion Using

namespace Evvovik.Quatato.Visualization
{
    public class InteractorScroll : Interactor<Scene2DSlice>
    {
        #region Mouse Events

        private readonly SceneModelFocusPoint2DSlice _sceneModel;

        /// <summary>
        /// Holds the Y of the last mouse event that was handled, so each scroll step uses only the
        /// motion since then.
        /// </summary>
        private double _lastPos;

        private void Jump(MouseEvent me)
        {
            // The canvas point is clipped to the region of interest before conversion, so the jump
            // target stays inside that region.
            var clippedPos = _sceneModel.Scene.ClipCanvasPositionToROI(new Point((double)me.X, me.Y));
            _sceneModel.Jump(MyScene.CanvasToPatient(clippedPos));
            UpdateAffectedScenes();
        }

        private void FirstScroll(MouseEvent e)
        {
            Scroll(e, InteractionStateEnum.FirstChange);
        }

        private void NonFirstScroll(MouseEvent e)
        {
            CaptureMouse();
            Scroll(e, InteractionStateEnum.NormalChange);
        }

        private void Scroll(MouseEvent e, InteractionStateEnum interactionState)
        {
            CaptureMouse();
            // For example, with _lastPos at 100 and e.Y at 130, the model scrolls by 3.0; dragging
            // upward gives a negative step.
            _sceneModel.ScrollBy(0.1 * (e.Y - _lastPos), interactionState);
            _lastPos = e.Y;
            UpdateScenesInTwoPhases();
        }

        private void Scroll(KeyEvent e, InteractionStateEnum interactionState)
        {
            // The Up key scrolls by -0.3, and any other key, including Down, scrolls by +0.3.
            var delta = 0.3;
            if (e.Key == Key.Up)
            {
                delta *= -1;
            }

            _sceneModel.ScrollBy(delta, interactionState);
            UpdateAffectedScenes();
        }

        private void BeginScroll(MouseEvent e)
        {
            _lastPos = e.Y;
        }

        private bool IsScrollButtonInClientArea(MouseEvent e)
        {
            return e.Type == MouseEventType.DoubleClick &&
                e.Button == MouseButtonType.Secondary &&
                IsInClientArea(e.ToPoint());
        }

        private void FinishMouseInteraction(MouseEvent e)
        {
            UpdateAffectedScenes();
            ReleaseMouseCapture();
        }

        private void EndScroll(MouseEvent e)
        {
            // The final step is tagged LastChange, so the model can tell that the drag has ended
            // before capture is released.
            Scroll(e, InteractionStateEnum.LastChange);
            UpdateAffectedScenes();
            ReleaseMouseCapture();
        }

        private void ScrollByKey(KeyEvent e)
        {
            Scroll(e, InteractionStateEnum.NormalChange);
        }

        private void ContinueScrollByKey(KeyEvent e)
        {
            Scroll(e, InteractionStateEnum.NormalChange);
        }

        #endregion Mouse Events

        protected override void SetupInteraction()
        {
            // Setup interaction in select mode
            var selectInteractions = SetupInteractionContext(InteractionContexts.SelectContext);

            // The initial state only forwards events to the next handler. A secondary press moves
            // it into ScrollState.
            selectInteractions.SetInitialState(
                CreateState(Cursors.SizeNS, (me, next) => next(me)).
                On((MouseEvent e) => e.Type == MouseEventType.LeftButtonDown && e.Button == MouseButtonType.Secondary).
                    MoveTo(InteractionStateIdentifiers.ScrollState));

            selectInteractions.AddState(
                CreateState(Cursors.SizeNS, (me, next) => Jump(me)).
                On((MouseEvent e) => e.Type == MouseEventType.LeftButtonDown && e.Button == MouseButtonType.Primary));

            // On entry the state records the press Y. A wheel event scrolls as a first change, or
            // as a normal one when Shift is held, and move or drag events scroll continuously.
            var scrollState =
                selectInteractions.AddState(
                CreateState(Cursors.SizeNS, (me, next) => BeginScroll(me), InteractionStateIdentifiers.ScrollState).
                OnMouseWheel()
                .IfShiftKey().Execute((me, next) => NonFirstScroll(me))
                .Else().Execute((me, next) => FirstScroll(me)).
                On((MouseEvent e) => e.Type == MouseEventType.LeftButtonDown &&
                    e.Button == MouseButtonType.Secondary)).
                On((MouseEvent e) => e.Type == MouseEventType.MouseMove || e.Type == MouseEventType.MouseDrag).
                    Execute((me, next) => NonFirstScroll(me));

            scrollState.On((MouseEvent e) => e.Type == MouseEventType.LeftButtonUp && e.Button == MouseButtonType.Secondary).
                Execute((me, next) => EndScroll(me)).MoveTo(InteractionStateIdentifiers.InitialState);

            // On success of a key scroll, the scenes are refreshed and control returns to the
            // initial state.
            scrollState.On((KeyEvent k) => k.Type == KeyEventType.KeyUp && (k.Key == Key.Up || k.Key == Key.Down)).
                Execute((me, next) => ScrollByKey(me)).ExecuteAndMoveTo(ExecutionStatus.Success, (me, next) => UpdateAffectedScenes(), InteractionStateIdentifiers.InitialState);
        }
    }
}
