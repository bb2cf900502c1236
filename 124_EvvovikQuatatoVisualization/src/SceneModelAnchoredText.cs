/*
 * Places a text label at an offset from an anchor position and supplies the text renderer and an
 * optional move interactor with its layout. The position is stored only as a vector relative to
 * the anchor, so the label follows the anchor, and the getter and setter convert between patient
 * and projection space according to two flags. The text size in pixels is cached and marked dirty
 * when a text property other than Color or the integer rectangle size changes. In a 2D scene with
 * edge sticking enabled, ReferencePoint shifts the label so that its aligned, rotated rectangle
 * stays inside the scene extent's cut with the projection plane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.Interactors;
using Evvovik.Quatato.Visualization.SceneModelInterfaces;
using VelnoLin.Tools.Types;

namespace Evvovik.Quatato.Visualization
{
  public class SceneModelAnchoredText : SceneModel<Scene>, IMovable, IHitTestPoint2D, IPosition3D
  {
    private readonly IPosition3D _anchor;
    private readonly ISelectable _selectable;
    /// <summary>
    /// Offset from the anchor, in the space that PositionIsInPatientSpace selected when Position
    /// was last set.
    /// </summary>
    private Vector3D _relativePos;
    private Size? _rectangleSize;
    /// <summary>
    /// Starts true so the first GetTextSizeInPixel call measures the text.
    /// </summary>
    private bool _textSizeInPixelIsDirty;
    private Size _textSizeInPixel;
    private readonly Text3D _text;
    private bool _enableAutomaticEdgeSticking;
    private bool _isVisible;
    private bool _positionIsInPatientSpace;
    /// <summary>
    /// Fixed at construction; together with PositionIsInPatientSpace it picks one of four
    /// conversions in Position.
    /// </summary>
    private readonly bool _anchorIsInPatientSpace;
    private double _rotationAngle;
    private CornerPosition _alignment;
    private Thickness _alignmentMargin;

    public SceneModelAnchoredText(SceneModelConfig<Scene> config, IPosition3D anchor, bool anchorIsInPatientSpace = true,
      ISelectable selectable = null)
      : base(config)
    {
      _textSizeInPixelIsDirty = true;
      _enableAutomaticEdgeSticking = true;
      _positionIsInPatientSpace = true;
      _anchor = anchor;
      _selectable = selectable;
      _anchorIsInPatientSpace = anchorIsInPatientSpace;
      Alignment = CornerPosition.Center;
      _text = new Text3D();

      // Unsubscribed in Dispose.
      Text.PropertyChanged += Text_PropertyChanged;
    }

    public event EventHandler<Point3D> PositionChangedEvent;

    public Text3D Text { get { return _text; } }

    public bool EnableAutomaticEdgeSticking
    {
      get { return _enableAutomaticEdgeSticking; }
      set
      {
        _enableAutomaticEdgeSticking = value;
      }
    }

    public bool IsVisible
    {
      get { return _isVisible; }
      set
      {
        _isVisible = value;
      }
    }

    /// <summary>
    /// The anchor represents the recalculated <see cref="Position"/>. It can also be used as anchor for other positions.
    /// It is given in projection coordinates of its parent scene.
    /// </summary>
    public Point3D ReferencePoint
    {
      get
      {
        return CalculateReferencePoint();
      }
    }

    private Point3D CalculateReferencePoint()
    {
      // The result is always in projection space, matching ReferencePointIsInPatientSpace
      // returning false.
      var anchor = PositionIsInPatientSpace
        ? Scene.PatientToProjection(Position)
        : Position;
      if (!EnableAutomaticEdgeSticking) return anchor;
      if (!(Scene is Scene2D scene2d)) return anchor; // EnableAutomaticEdgeSticking only for 2D view
      // Passing false measures from the raw Position; passing true would read ReferencePoint and
      // call back into this method.
      var rect = GetTextRectInFBCoords(false);
      if (rect == null) return anchor;
      var tmp = rect.Value.TopLeft;
      var tr = rect.Value.TopRight;
      var bl = rect.Value.BottomLeft;
      var br = rect.Value.BottomRight;

      var sceneExtent = Scene.SceneExtent;
      // Corners of the scene extent's intersection with the projection plane, mapped from patient
      // space to framebuffer pixels and bounded by a rectangle.
      var sceneRect = sceneExtent.GetIntersectionPointsWithPlane(scene2d.ProjectionPlane.P, scene2d.ProjectionPlane.DirN)
        .Select(pt => ScenePointToFramebuffer(pt))
        .GetBoundingRect();
      var left = sceneRect.Left;
      var right = sceneRect.Right;
      var top = sceneRect.Top;
      var bottom = sceneRect.Bottom;

      // Extent of the text rectangle's four corners in framebuffer pixels.
      var maxX = Math.Max(tmp.X, Math.Max(tr.X, Math.Max(bl.X, br.X)));
      var maxY = Math.Max(tmp.Y, Math.Max(tr.Y, Math.Max(bl.Y, br.Y)));
      var minX = Math.Min(tmp.X, Math.Min(tr.X, Math.Min(bl.X, br.X)));
      var minY = Math.Min(tmp.Y, Math.Min(tr.Y, Math.Min(bl.Y, br.Y)));

      // Example: scene left 10 and text minX 4 moves the anchor by the projection-space width of 6
      // pixels to the right; the left edge is checked first, so text wider than the scene aligns
      // to the left edge.
      if (left > minX) anchor.X += Scene.FramebufferToProjection(new Point(left, 0.0)).X - Scene.FramebufferToProjection(new Point(minX, 0.0)).X;
      else if (right < maxX) anchor.X += Scene.FramebufferToProjection(new Point(right, 0.0)).X - Scene.FramebufferToProjection(new Point(maxX, 0.0)).X;
      // Same rule vertically, with the top edge taking precedence over the bottom.
      if (top > minY) anchor.Y += Scene.FramebufferToProjection(new Point(0.0, top)).Y - Scene.FramebufferToProjection(new Point(0.0, minY)).Y;
      else if (bottom < maxY) anchor.Y += Scene.FramebufferToProjection(new Point(0.0, bottom)).Y - Scene.FramebufferToProjection(new Point(0.0, maxY)).Y;
      return anchor;
    }

    public bool ReferencePointIsInPatientSpace { get { return false; } }

    public bool PositionIsInPatientSpace
    {
      get { return _positionIsInPatientSpace; }
      set
      {
        _positionIsInPatientSpace = value;
      }
    }

    public Point3D Position
    {
      get
      {
        // Converts the anchor into the space of this label's position; the offset is added
        // unchanged.
        var p = _anchorIsInPatientSpace
          ? PositionIsInPatientSpace
            ? _anchor.Position
            : Scene.PatientToProjection(_anchor.Position)
          : PositionIsInPatientSpace
            ? Scene.ProjectionToPatient(_anchor.Position)
            : _anchor.Position;
        return p + _relativePos;
      }
      set
      {
        // Inverse of the getter, so reading Position right after setting it returns the same value
        // while the anchor stays put.
        if (_anchorIsInPatientSpace)
          _relativePos = value - (PositionIsInPatientSpace
            ? _anchor.Position
            : Scene.PatientToProjection(_anchor.Position));
        else
          _relativePos = value - (PositionIsInPatientSpace
            ? Scene.ProjectionToPatient(_anchor.Position)
            : _anchor.Position);
        // The event carries the value in the space that PositionIsInPatientSpace selects.
        PositionChangedEvent?.Invoke(this, value);
      }
    }

    public double RotationAngle
    {
      get { return _rotationAngle; }
      set
      {
        _rotationAngle = value;
      }
    }

    public CornerPosition Alignment
    {
      get { return _alignment; }
      set
      {
        _alignment = value;
      }
    }

    public Thickness AlignmentMargin
    {
      get { return _alignmentMargin; }
      set
      {
        _alignmentMargin = value;
      }
    }

    /// <summary>
    /// Defines a virtual rectangle for the text block to be placed in.
    /// It may not be fully covered by text (if specified by width and height).
    /// It may also not completely contain the text rectangle (in only one dimension is defined and the content is wrapped so it exceeds the define rect). 
    /// </summary>
    public Size? RectangleSize
    {
      get { return _rectangleSize; }
      set
      {
        // Truncates to whole pixels and subtracts the margins, e.g. 120.7×40.2 with margins 5/5
        // and 2/2 gives 110×36; if either result is not positive, the unsnapped value is stored
        // and the cache is not marked dirty.
        if (value.HasValue)
        {
          // Snap it to pixel size
          var w = (int)value.Value.Width;
          var h = (int)value.Value.Height;
          w -= (int)(AlignmentMargin.Right + AlignmentMargin.Left);
          h -= (int)(AlignmentMargin.Bottom + AlignmentMargin.Top);
          if (w > 0 && h > 0)
          {
            value = new Size(w, h);
            // A null old size compares as -1, so the first valid size always marks the cache
            // dirty.
            if (w != (int)(_rectangleSize?.Width ?? -1) || h != (int)(_rectangleSize?.Height ?? -1))
              _textSizeInPixelIsDirty = true; // TextSize in Pixel is only dirty if there is a difference in width and height
          }
        }
        else if (_rectangleSize.HasValue)
          _textSizeInPixelIsDirty = true;

        _rectangleSize = value;
      }
    }

    /// <summary>
    /// hit test is in canvas coordinates
    /// </summary>
    public bool HitTest(Point point, double tolerance)
    {
      if (!IsVisible)
        return false;
      if (string.IsNullOrEmpty(Text.Text))
        return false;
      // Uses the reference-point rectangle, so the hit area follows the edge-sticking shift; the
      // canvas point is converted to framebuffer pixels before the containment test.
      var rect = GetTextRectInFBCoords(true);

      if (rect.HasValue)
      {
        var convertedRect = rect.Value;
        var framebufferPt = Scene.CanvasPixelToFramebuffer(point);
        return convertedRect.Contains(framebufferPt);
      }

      return false;
    }

    /// <summary>
    /// Check, if the object is movable to target point.
    /// </summary>
    /// <param name="targetPoint">Point to move to.</param>
    public bool CanMoveTo(Point3D targetPoint)
    {
      return true;
    }

    /// <summary>
    /// Moves object to target point.
    /// </summary>
    /// <param name="targetPoint">Point to move to.</param>
    public void MoveTo(Point3D targetPoint)
    {
      // targetPoint is treated as projection coordinates and converted to patient space when the
      // position lives there.
      Position = PositionIsInPatientSpace
        ? Scene.ProjectionToPatient(targetPoint)
        : targetPoint;
    }

    protected override void OnActivate()
    {
      // The renderer pulls its layout through these callbacks, so it reads the visibility,
      // alignment and rotation current at render time.
      AddRenderer(new RendererText(RendererPriority, Scene, GetProjectionReferency, GetRotationAngle, GetTextInfo, GetArea3D, ScenePointToFramebuffer3DCanvas));

      if (EnableInteracting)
      {
        // The mover gets its grab area from GetTextBounds and moves this object through MoveTo.
        var textMover = new InteractorMovable(InteractorPriority, Scene, this, GetTextBounds, null);
        textMover.Selectable = _selectable;
        AddInteractor(textMover);
      }
    }

    private IEnumerable<Point> GetTextBounds()
    {
      var rect = GetTextRectInFBCoords(true);
      // Null when the text has zero width or height.
      if (!rect.HasValue) return null;
      var rectValue = rect.Value;
      var ptA = Scene.FramebufferToCanvasPixel(rectValue.TopLeft);
      var ptB = Scene.FramebufferToCanvasPixel(rectValue.TopRight);
      var ptC = Scene.FramebufferToCanvasPixel(rectValue.BottomRight);
      var ptD = Scene.FramebufferToCanvasPixel(rectValue.BottomLeft);
      // Corners in canvas pixels, in clockwise order starting at the top left.
      return new [] { ptA, ptB, ptC, ptD };
    }

    /// <summary>
    /// Returns the top left corner of the text's rect, based on where the <paramref name="alignment"/> is attached to the text rectangle. 
    /// </summary> 
    private Vector GetTextAlignmentShiftinFBCoords(CornerPosition alignment)
    {
      // The alignment names the side of the anchor where the text is placed; e.g. a 100×20 text
      // with all margins 2 and TopLeft gives (-102, -22), so the text ends above and to the left
      // of the anchor.
      var textSize = GetTextSizeInPixel();
      var marginRight = -textSize.Width - AlignmentMargin.Right;
      var marginUp = -textSize.Height - AlignmentMargin.Bottom;
      var marginLeft = AlignmentMargin.Left;
      var marginDown = AlignmentMargin.Top;

      switch (alignment)
      {
        case CornerPosition.TopLeft: return new Vector(marginRight, marginUp);
        case CornerPosition.Top: return new Vector(-textSize.Width / 2, marginUp);
        case CornerPosition.TopRight: return new Vector(marginLeft, marginUp);
        case CornerPosition.Right: return new Vector(marginRight, -textSize.Height / 2);
        case CornerPosition.Center: return new Vector(-textSize.Width / 2, -textSize.Height / 2);
        case CornerPosition.Left: return new Vector(marginLeft, -textSize.Height / 2);
        case CornerPosition.BottomLeft: return new Vector(marginRight, marginDown);
        case CornerPosition.Bottom: return new Vector(-textSize.Width / 2, marginDown);
      }
      // BottomRight and any unlisted value place the text's top left corner at the left/top margin
      // below and to the right of the anchor.
      return new Vector(marginLeft, marginDown);
    }

    /// <summary>
    /// Returns the bounding rectangle for the text in framebuffer coordinates.
    /// </summary>
    /// <param name="baseOnReferencePoint">Defines if the anchor is used for the rect calulcation (for sticking to scene edges). This can only be used in 2D objects.</param>
    private Rect? GetTextRectInFBCoords(bool baseOnReferencePoint)
    {
      if (Text == null) return null;
      // The unshifted path converts from patient or projection space according to
      // PositionIsInPatientSpace.
      Point resultPt = baseOnReferencePoint
        ? Scene.ProjectionToFramebuffer(ReferencePoint)
        : PositionIsInPatientSpace
          ? Scene.PatientToFramebuffer(Position)
          : Scene.ProjectionToFramebuffer(Position);
      var textSize = GetTextSizeInPixel();
      var rect = new Rect(resultPt.X, resultPt.Y, textSize.Width, textSize.Height);
      // An empty or zero-size text yields no rectangle, which disables hit testing and edge
      // sticking.
      if (rect.Width.AlmostEqual(0.0) || rect.Height.AlmostEqual(0.0))
        return null;
      var alignmentShift = GetTextAlignmentShiftinFBCoords(Alignment);
      // The translation is applied first and the rotation afterwards; the offsets below make the
      // anchor point the center of rotation.
      var transformMatrix = new Matrix();
      transformMatrix.Translate(alignmentShift.X, alignmentShift.Y);
      transformMatrix.Rotate(RotationAngle);

      var alignmentCorrection = new Vector(rect.Left, rect.Top);
      rect.Offset(-alignmentCorrection);
      rect.Transform(transformMatrix);
      rect.Offset(alignmentCorrection);

      return rect;
    }

    public Size GetTextSizeInPixel()
    {
      // Measured only when dirty; otherwise the cached size is returned.
      if (_textSizeInPixelIsDirty)
      {
        _textSizeInPixelIsDirty = false;
        // The wrap width is the integer rectangle width, or 0 when RectangleSize is null.
        _textSizeInPixel = GetTextSizeInPixel(((int?)RectangleSize?.Width).GetValueOrDefault());
      }
      return _textSizeInPixel;
    }

    public Size GetTextSizeInPixel(int maxWidth)
    {
      if (Text == null) return Size.Empty;
      var textSize = Scene.RenderDevice.Engine.CalculateTextRect(Text.Text, Text.Typeface, Text.Size, maxWidth);
      // The measured size is scaled by the scene's visual element scaling so it matches
      // framebuffer pixels.
      textSize.Width *= Scene.VisualElementScaling;
      textSize.Height *= Scene.VisualElementScaling;
      return textSize;
    }

    private void Text_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
    {
      // Color does not affect the measured size; any other property change, including a null name,
      // marks the cache dirty.
      if (args.PropertyName == "Color")
        return;
      _textSizeInPixelIsDirty = true;
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);

      if (disposing)
      {
        Text.PropertyChanged -= Text_PropertyChanged;
      }
    }

    #region Methods for RendererText

    private Point ScenePointToFramebuffer(Point3D point)
    {
      // Treats the point as patient space; edge sticking uses it for the scene extent corners.
      return Scene.PatientToFramebuffer(point);
    }

    private Point3D? GetProjectionReferency()
    {
      if (!IsVisible)
        return null;
      // The framebuffer alignment shift becomes a projection vector as the difference of two
      // converted points, then is rotated about z by the negative angle and added to
      // ReferencePoint.
      var textShift = GetTextAlignmentShiftinFBCoords(Alignment);

      var vector = Scene.FramebufferToProjection(new Point(textShift.X, textShift.Y)) -
                   Scene.FramebufferToProjection(new Point(0, 0));
      var rotation = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), -RotationAngle));
      vector = rotation.Transform(vector);
      return ReferencePoint + vector;
    }

    private double GetRotationAngle()
    {
      return RotationAngle;
    }

    private Text3D GetTextInfo()
    {
      // The renderer receives null while the label is hidden.
      return IsVisible ? Text : null;
    }

    private Size? GetArea3D()
    {
      return RectangleSize;
    }

    private Point ScenePointToFramebuffer3DCanvas(Point3D point)
    {
      // Unlike ScenePointToFramebuffer, treats the point as projection space.
      return Scene.ProjectionToFramebuffer(point);
    }
    #endregion
  }
}
