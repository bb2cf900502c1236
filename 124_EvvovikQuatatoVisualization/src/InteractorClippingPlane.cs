/* ---------------------------------------------------------------------------
** InteractorClippingPlane.cs
** ---------------------------------------------------------------------------
*/
/// <summary>
/// Interactor for moving a ClippingPlane.
/// </summary>
namespace Evvovik.Quatato.Visualization
{
  using System.Windows;
  using Evvovik.Quatato.Visualization.Cursors;
  using Evvovik.Quatato.Visualization.Interactors;

  /// <summary>
  /// Interactor for moving a ClippingPlane
  /// </summary>
  public class InteractorClippingPlane : InteractorClippingPlaneBase
  {
    #region Overrides

    /// <summary>
    /// Function returning true if the mouse is over the representation of the
    /// clipping plane object this interactor can deal with.
    /// </summary>
    /// <param name="me"></param>
    /// <returns></returns>
    protected override bool IsMouseOverClippingPlane(MouseEvent me)
    {
      // Get the tolerance margin for detecting mouse clicks on the 
      // clipping plane representation.
      double toleranceMouseMargin = MyScene.ToleranceMargin;

      // The margin widens the hit area around the plane's screen representation, so the cursor
      // need not sit exactly on it to count as over it.
      return ClippingPlane.HitTest(new Point(me.X, me.Y),
                toleranceMouseMargin);
    }

    /// <summary>
    /// Function called when the clip plane interactor enters the Idle state.
    /// Set de-highlighted and release the mouse.
    /// </summary>
    /// <param name="me"></param>
    protected override void BackToIdle(MouseEvent me)
    {
      // Highlight is cleared before the scene refresh so the redraw shows the plane in its normal
      // state.
      ClippingPlane.SetHighlighted(false);
      UpdateScenesInTwoPhases();
      // Capture is released last; BackToIdle is reached from hover as well as drag, so release
      // must tolerate no capture being held.
      ReleaseMouseCapture();
    }

    /// <summary>
    /// Function called when the clip plane interactor moves from the Idle
    /// state to the Hover state.  Set highlighted.
    /// </summary>
    /// <param name="me"></param>
    protected override void IdleToHover(MouseEvent me)
    {
      // Hovering only changes highlight; capture is taken later, when the drag starts.
      ClippingPlane.SetHighlighted(true);
      UpdateScenesInTwoPhases();
    }

    /// <summary>
    /// Function called when the clip plane interactor moves from the Hover
    /// state into the GrabDrag state.  Capture mouse and mark dragging start.
    /// </summary>
    /// <param name="me"></param>
    protected override void HoverToStart(MouseEvent me)
    {
      // Capture is taken before the drag start is marked so moves leaving the viewport during the
      // drag still reach this interactor.
      CaptureMouse();
      ClippingPlane.MarkDraggingStart(
                new Point(me.X, me.Y));
    }

    /// <summary>
    /// Function called when the clip plane interactor is in the GrabDrag
    /// state and the mouse moves with the button pushed.  Have the clipping
    /// plane move its center along its normal direction.
    /// </summary>
    /// <param name="me"></param>
    protected override void MoveClipPlane(MouseEvent me)
    {
      // Only the component of the mouse motion along the plane normal is applied, relative to the
      // point marked at drag start.
      ClippingPlane.DragAlongNormal(new Point(me.X, me.Y));
    } 

    /// <summary>
    /// Function called when the clip plane interactor is in the GrabDrag
    /// state and the mouse button is released.  Finish the move and
    /// release the mouse.
    /// </summary>
    /// <param name="me"></param>
    protected override void FinishInteraction(MouseEvent me)
    {
      // The drag end is marked before the refresh so the scenes redraw with the final plane
      // position.
      ClippingPlane.MarkDraggingEnd();
      UpdateScenesInTwoPhases();
      ReleaseMouseCapture();
    }

    /// <summary>
    /// Function called if abort requested.  End the drag of the clip plane
    /// and release mouse.
    /// </summary>
    /// <param name="e"></param>
    protected override void Abort(KeyEvent e)
    {
      // Unlike FinishInteraction, abort does not refresh the scenes or clear the highlight.
      ClippingPlane.MarkDraggingEnd();
      ReleaseMouseCapture();
    }

    #endregion
  }
}
