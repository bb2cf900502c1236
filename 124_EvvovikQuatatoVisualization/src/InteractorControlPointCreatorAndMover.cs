/* ---------------------------------------------------------------------------
** InteractorControlPointCreatorAndMover.cs
** ---------------------------------------------------------------------------
*/
/// <summary>
/// Interactor for creating control points or moving them around by dragging.
/// </summary>
namespace Evvovik.Quatato.Visualization
{
  using System;
  using System.Windows;
  using System.Windows.Input;

  /// <summary>
  /// If mouse is clicked with left button over a visualized control point,
  /// this interactor computes it into the editing context.  
  /// If the mouse is downclicked and dragged afterwards (with left button 
  /// still pressed), the current control point is moved to the mouse 
  /// position.
  /// </summary>
  public class InteractorControlPointCreatorAndMover : 
    InteractorControlPointCreatorBase
  {
    #region Constructor

    /// <summary>
    /// Constructor passes the interactor properties to the base class.
    /// </summary>
    /// <param name="priority">Priority of interactor in list of interactors.</param>
    /// <param name="scene">Scene reference.</param>
    /// <param name="pointCreator">Object for managing control point creation.</param>
    public InteractorControlPointCreatorAndMover(PriorityInfo priority, Scene scene,
                                                 IControlPointCreator pointCreator) :
      base(priority, scene, pointCreator)
    {
    }
    #endregion

    #region Overrides

    /// <summary>
    /// Override base class to write the current state to the console. 
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      // This override does not call the base Dispose, so base cleanup is not run from here.
      Console.WriteLine("current state: " + StateMachine.CurrentState);
    }

    /// <summary>
    /// Function is called to abort a current move.
    /// </summary>
    private void Abort()
    {
      // Scenes are refreshed before Finish(null) so the view reflects the cancelled state; null
      // means no event triggered the finish.
      UpdateScenesInTwoPhases();
      Finish(null);
    }

    /// <summary>
    /// Function scanning incoming mouse events for start conditions.
    /// </summary>
    /// <param name="e">Mouse event to scan.</param>
    /// <returns>Value indicating whether condition applies.</returns>
    private bool IsStartString(MouseEvent e)
    {
      // A left press counts as a start only inside the client area; presses outside are handled by
      // IsDownOutOfClientAreaString.
      if ((e.Type == MouseEventType.Down) && (e.Button == MouseButtonType.Left))
      {
        // Together with IsDownOutOfClientAreaString this splits every left press into exactly one
        // of the two conditions.
        return IsInClientArea(e.ToPoint());
      }
      else
        return false;
    }

    /// <summary>
    /// Function does start action.
    /// </summary>
    /// <param name="e">Mouse event argument.</param>
    private void Start(MouseEvent e)
    {
      // Get path for the interaction controller context.
      InteractionController interactionController = MyScene.Interaction;
      // The context is shared through the scene's interaction controller, so switching it affects
      // other interactors reading it.
      SharedInteractionContext context = interactionController.Context;

      // Set the shared context to object creation.
      context.Current = InteractionContexts.CreateObjectContext;

      // Capture the mouse.
      CaptureMouse();
    }

    /// <summary>
    /// Function scanning incoming string for hit conditions.
    /// </summary>
    /// <param name="e">Mouse event to scan.</param>
    /// <returns>Value indicating whether condition applies.</returns>
    private bool IsHitString(MouseEvent e)
    {
      if ((e.Type == MouseEventType.Up) && (e.Button == MouseButtonType.Left))
      {
        // A left release outside the client area is not a hit, so releasing after dragging off the
        // view places nothing.
        if (!IsInClientArea(e.ToPoint()))
          return false;
        return true;
      }
      else
        return false;
    }

    /// <summary>
    /// Function scanning incoming mouse events for moves without a pressed
    /// button at a position where a point can be set.
    /// </summary>
    /// <param name="e">Mouse event to scan.</param>
    /// <returns>Value indicating whether condition applies.</returns>
    private bool IsHoverString(MouseEvent e)
    {
      // Hover requires no pressed button; moves with a button down fall to IsMoveUpdateString
      // instead.
      if ((e.Type == MouseEventType.Move) && (e.Button == MouseButtonType.None))
      {
        return CanSetPointPosition(e.ToPoint());
      }
      else
        return false;
    }

    /// <summary>
    /// Function scanning incoming mouse events for string that allows a first
    /// point to be created.
    /// </summary>
    /// <param name="e">Mouse event to scan.</param>
    /// <returns>Value indicating whether condition applies.</returns>
    private bool IsCreateFirstPointString(
          MouseEvent e)
    {
      // This matches the same events as IsStartString; which one applies depends on the state the
      // machine is in.
      if ((e.Type != MouseEventType.Down) || (e.Button != MouseButtonType.Left))
        return false;

      return IsInClientArea(e.ToPoint());
    }

    /// <summary>
    /// Function scanning incoming mouse events for down string outside of
    /// client area.
    /// </summary>
    /// <param name="e">Mouse event to scan.</param>
    /// <returns>Value indicating whether condition applies.</returns>
    private bool IsDownOutOfClientAreaString(MouseEvent e)
    {
      if ((e.Type == MouseEventType.Down) && (e.Button == MouseButtonType.Left))
      {
        // Only a left press outside the client area qualifies; other buttons never cancel.
        return !IsInClientArea(e.ToPoint());
      }
      else
        return false;
    }

    /// <summary>
    /// Function cancelling the point creation.
    /// </summary>
    /// <param name="e">Mouse event argument.</param>
    private void CancelPointCreation(MouseEvent e)
    {
      // The triggering event is ignored; cancelling always goes through the shared Abort path.
      Abort();
    }

    /// <summary>
    /// Function scanning incoming mouse events for string that allows a point to
    /// be added.
    /// </summary>
    /// <param name="e">Mouse event to scan.</param>
    /// <returns>Value indicating whether condition applies.</returns>
    private bool IsAddPointString(
          MouseEvent e)
    {
      // Any left release adds a point while the creator is incomplete, with no client-area check
      // here.
      if ((e.Type != MouseEventType.Up) || (e.Button != MouseButtonType.Left))
        return false;

      // Only add points while the point creator isn't complete yet.
      return !PointCreator.IsComplete;
    }

    /// <summary>
    /// Function scanning incoming string for conditions to finish new point
    /// creation.
    /// </summary>
    /// <param name="e">Mouse event to scan.</param>
    /// <returns>Value indicating whether condition applies.</returns>
    private bool IsFinishPointCreationString(
          MouseEvent e)
    {
      if ((e.Type == MouseEventType.Up) && (e.Button == MouseButtonType.Left))
      {
        // IsAddPointString and this condition are complementary on left release: IsComplete
        // decides which fires.
        return PointCreator.IsComplete;
      }
      else
        return false;
    }

    /// <summary>
    /// Function scanning incoming mouse events for string to update move.
    /// </summary>
    /// <param name="e">Mouse event to scan.</param>
    private bool IsMoveUpdateString(MouseEvent e)
    {
      // Any move qualifies regardless of button state, as long as a point position can be set
      // there.
      if (e.Type != MouseEventType.Move)
        return false;

      return CanSetPointPosition(e.ToPoint());
    }

    /// <summary>
    /// Function scanning incoming string for conditions to finish point creation
    /// by double click.
    /// </summary>
    /// <param name="e">Mouse event to scan.</param>
    /// <returns>Value indicating whether condition applies.</returns>
    private bool IsFinishPointCreationByInteractionString(
          MouseEvent e)
    {
      // A left double press finishes early, but only once the creator reports it can be finished.
      if ((e.Type == MouseEventType.DoubleDown) && (e.Button == MouseButtonType.Left))
      {
        return PointCreator.CanBeFinished;
      }
      else
        return false;
    }

    /// <summary>
    /// Function scanning incoming mouse up or move events for conditions
    /// under which the point creation can be finished.
    /// </summary>
    /// <param name="e">Mouse event to scan.</param>
    /// <returns>Value indicating whether condition applies.</returns>
    private bool IsCanBeFinishedString(
          MouseEvent e)
    {
      // Up and move events of any button qualify here, unlike the left-only checks above.
      if ((e.Type == MouseEventType.Up) || (e.Type == MouseEventType.Move))
      {
        return PointCreator.CanBeFinished;
      }
      else
        return false;
    }

    #endregion

  }
}
