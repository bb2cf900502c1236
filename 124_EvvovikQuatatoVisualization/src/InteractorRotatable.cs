using System.Windows;
using System.Windows.Input;
using log4net;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.Cursors;

namespace Evvovik.Quatato.Visualization;

/// <summary>
/// Interactor for media that are represented as volume rendering 
/// in a rotatable context
/// </summary>
public class InteractorRotatable
    : InteractorRotatableBase
{
    /// <summary>
    /// The logger is named after SceneModelVolume2DParallelProjection rather than this type, so its
    /// entries show up under that category.
    /// </summary>
    readonly ILog Logger = LogManager.GetLogger(typeof(SceneModelVolume2DParallelProjection));

    private IRotatable hoveredRotatable;
    private IRotatable rotatableX;
    private IRotatable rotatableY;
    private IRotatable rotatableZ;
    private IRotatable activeRotatable;
    private InteractionState idle;

    /// <summary>
    /// Rotatable which corresponds to the X axis
    /// </summary>
    protected IRotatable RotatableX
    {
        get => rotatableX;
        set
        {
            rotatableX = value;
        }
    }

    /// <summary>
    /// Rotatable which corresponds to the Y axis
    /// </summary>
    protected IRotatable RotatableY
    {
        get => rotatableY;
        set
        {
            rotatableY = value;
        }
    }

    /// <summary>
    /// Rotatable which corresponds to the Z axis
    /// </summary>
    protected IRotatable RotatableZ
    {
        get => rotatableZ;
        set
        {
            rotatableZ = value;
        }
    }

    /// <summary>
    /// Variable to let the Arrow and Rotary cursor toggle
    /// </summary>
    protected IRotatable ActiveRotatable
    {
        get { return activeRotatable; }
        set
        {
            activeRotatable = value;
        }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="priority">Priority rating of the interactor</param>
    /// <param name="scene">Scene which the interactor will belong to</param>
    /// <param name="buttonType">Mouse button type which is exclusively addressed by the interactor</param>
    /// <param name="idleCursor">Cursor which will be displayed while idle</param>
    /// <param name="hoverCursor">Cursor which will be displayed when mouse hovers over a position context</param>
    /// <param name="moveCursor">Cursor which will be displayed while application is doing a move context</param>
    /// <param name="rotatableX">Rotatable X</param>
    /// <param name="rotatableY">Rotatable Y</param>
    /// <param name="rotatableZ">Rotatable Z</param>
    public InteractorRotatable(PriorityInfo priority, Scene scene, MouseButtonType buttonType,
        Cursor idleCursor, Cursor hoverCursor, Cursor moveCursor, IRotatable rotatableX, IRotatable rotatableY, IRotatable rotatableZ)
        : base(priority, scene, buttonType, idleCursor, hoverCursor, moveCursor)
    {
        RotatableX = rotatableX;
        RotatableY = rotatableY;
        RotatableZ = rotatableZ;
    }

    /// <summary>
    /// State of interactor after startup, in which no move context is ongoing
    /// and the mouse has not moved for some time.
    /// </summary>
    protected InteractionState Idle
    {
        get => idle;
        set
        {
            idle = value;
        }
    }

    /// <summary>
    /// Operations to be carried out on transition from Idle to CircleHover
    /// </summary>
    /// <param name="me">MouseEvent which triggers the transition</param>
    protected override void IdleToCircleHover(MouseEvent me)
    {
        // IsMouseOverRotatable must have set hoveredRotatable before this transition; if it is
        // still null, the Highlight call throws.
        ActiveRotatable = hoveredRotatable;
        ActiveRotatable.Highlight(true);
        UpdateScenesInTwoPhases();
    }

    /// <summary>
    /// Operations to be carried out on transition from CircleHover to Idle
    /// </summary>
    /// <param name="me">MouseEvent which triggers the transition</param>
    protected override void CircleHoverToIdle(MouseEvent me)
    {
        // This assumes an indicator is active; unlike AbortToIdle there is no null check here.
        ActiveRotatable.Highlight(false);
        ActiveRotatable = null;

        UpdateScenesInTwoPhases();
    }

    /// <summary>
    /// Operations to be carried out on transition from CircleHover to RotationStart
    /// </summary>
    /// <param name="me">MouseEvent which triggers the transition</param>
    protected override void CircleHoverToRotationStart(MouseEvent me)
    {
        UpdateScenesInTwoPhases();
    }

    /// <summary>
    /// Operations to be carried out on transition from CircleHover to Hover
    /// </summary>
    /// <param name="me">MouseEvent which triggers the transition</param>
    protected override void CircleHoverToHover(MouseEvent me)
    {
        // This only swaps the highlight when the pointer has moved onto a different indicator,
        // which avoids switching the same one off and on again.
        if (this.hoveredRotatable != this.ActiveRotatable)
        {
            ActiveRotatable.Highlight(false);

            ActiveRotatable = hoveredRotatable;

            ActiveRotatable.Highlight(true);
        }
    }

    /// <summary>
    /// Operations to be carried out on transition from RotationStart to CircleHover
    /// </summary>
    /// <param name="me">MouseEvent which triggers the transition</param>
    protected override void RotationStartToCircleHover(MouseEvent me)
    {
        ActiveRotatable.Highlight(true);
        UpdateScenesInTwoPhases();
    }

    /// <summary>
    /// Operations to be carried out on transition from Hover or CircleHover or RotationStart to Rotate
    /// </summary>
    /// <param name="me">MouseEvent which triggers the transition</param>
    protected override void StartToRotate(MouseEvent me)
    {
        // The start point has to be marked before any RotateToRotate call, because Rotate measures
        // the angle relative to this point.
        ActiveRotatable.MarkRotationStart(new Point(me.X, me.Y));
        ActiveRotatable.Highlight(true);
        UpdateScenesInTwoPhases();
    }

    /// <summary>
    /// Operations to be carried out on transition from Rotate to CircleHover
    /// </summary>
    /// <param name="me">MouseEvent which triggers the transition</param>
    protected override void RotateTocircleHover(MouseEvent me)
    {
        // The rotation is closed but the indicator stays highlighted and active, because the
        // pointer is still over it in CircleHover.
        ActiveRotatable.MarkRotationEnd();
        ActiveRotatable.Highlight(true);
        // This uses a single update instead of the two-phase update used during interaction.
        UpdateAffectedScenes();
    }

    /// <summary>
    /// Operations to be carried out on transition from Rotate to Rotate when Mouse.MouseMove event is triggered
    /// </summary>
    /// <param name="me">MouseEvent which triggers the transition</param>
    protected override void RotateToRotate(MouseEvent me)
    {
        // The rotation is applied before the redraw so that the scenes show the new angle.
        Rotate(me);
        UpdateScenesInTwoPhases();
    }

    /// <summary>
    /// Operations to be carried out on abortion transition to Idle (from Rotate, Pan, Zoom, Move, Hover, CircleHover, RotationStart)
    /// </summary>
    protected override void AbortToIdle()
    {
        // Abort can come from any state, including ones that never set an active indicator, hence
        // the null check below.
        Logger.Info("Mouse was moved outside media frame -> abort triggered!");

        if (ActiveRotatable != null)
        {
            // The rotation is ended before clearing the reference, so that a drag in progress is
            // closed on the indicator it started on.
            ActiveRotatable.MarkRotationEnd();
            ActiveRotatable.Highlight(false);
            ActiveRotatable = null;
        }

        UpdateAffectedScenes();
    }

    /// <summary>
    /// Method to rotate along actually triggered axis
    /// </summary>
    /// <param name="me">MouseEvent which triggers this method</param>
    protected virtual void Rotate(MouseEvent me)
    {
        Point point = new Point(me.X, me.Y);
        // The call must happen after MarkRotationStart; ActiveRotatable is expected to be non-null
        // while rotating.
        ActiveRotatable.Rotate(point);
    }

    /// <summary>
    /// Decides whether readjustment of angle is needed or not
    /// </summary>
    /// <returns>True in case of readjustment necessity, else false</returns>
    protected override bool ReadjustNecessary()
    {
        // The bounds are inclusive, so an angle of exactly 25 or -25 already triggers a
        // readjustment. Example: dragging to 30 returns true and resets the start, so the next
        // angle is measured from the current pointer.
        return ActiveRotatable.CurrentRotationAngle <= -25 || ActiveRotatable.CurrentRotationAngle >= 25;
    }

    /// <summary>
    /// Readjustment of the rotation angle on article rotatable location
    /// </summary>
    /// <param name="me">MouseEvent which triggers the readjustment</param>
    protected override void ReadjustRotation(MouseEvent me)
    {
        // The current pointer position becomes the new rotation start, which brings the angle back
        // inside the ±25 band for the following moves.
        Point rotationStart = new Point(me.X, me.Y);
        ActiveRotatable.ReadjustRotationStart(rotationStart);
    }

    /// <summary>
    /// Method to check whether the mouse is over the rotate indicator or not
    /// </summary>
    /// <param name="me">MouseEvent which triggers the check</param>
    /// <returns>True if mouse is over indicator, else false</returns>
    protected override bool IsMouseOverRotatable(MouseEvent me)
    {
        Point point = new Point(me.X, me.Y);

        // The last hovered indicator is tested first, so when indicators overlap the one already
        // hovered keeps the hover and the highlight does not jump between them.
        if (hoveredRotatable != null && hoveredRotatable.HitTest(point, MyScene.ToleranceMargin))
        {
            return true;
        }
        // Otherwise the order X, Y, Z decides which indicator wins an overlapping point.
        // hoveredRotatable is only overwritten on a hit, so after a miss it still holds the
        // previous indicator.
        if (RotatableX.HitTest(point, MyScene.ToleranceMargin))
        {
            hoveredRotatable = RotatableX;
            return true;
        }
        if (RotatableY.HitTest(point, MyScene.ToleranceMargin))
        {
            hoveredRotatable = RotatableY;
            return true;
        }
        if (RotatableZ.HitTest(point, MyScene.ToleranceMargin))
        {
            hoveredRotatable = RotatableZ;
            return true;
        }

        // A miss leaves hoveredRotatable as it was, so a later transition that reads it may get a
        // stale indicator and not null.
        return false;
    }
}
