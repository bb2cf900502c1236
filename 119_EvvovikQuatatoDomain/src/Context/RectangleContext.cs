using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Weak;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain.Context
{
  /// <summary>
  /// A context that can contain an (infinite) rectangle and some controlPoints to manipulate this rectangle in the 3D model.
  /// </summary>
  public class RectangleContext: ReadOnlyControlPointCollection
  {
    /// <summary>
    /// Represents a helper struct for caching the rectangle's lengths. 
    /// </summary>
    private struct CacheHelper
    {
      public double lenU;
      public double lenV;
    }

    private readonly OrientedRectangle _defaultRectangle = default;
    private OrientedRectangle _rectangle = default;

    protected readonly bool mapControlPointsToProjection;
    private readonly Vector3D _defaultVector;
    protected readonly Func<OrientedPlane> getProjectionPlane;
    protected readonly Func<double> getSceneResolution;
    private readonly Matrix3D _originalProjectionTransformation;
    private readonly OrientedPlane _originalProjectionPlane;
    private bool _rectangleIsInitialized;
    private OwsWeakMulticastDelegate _rectangleChangedEvent;

    /// <summary>
    /// The controlPoint used to rotate the rectangle.
    /// </summary>
    public readonly ControlPoint RotationControlPoint = new ControlPoint(new Point3D(0, 0, 0));

    /// <summary>
    /// The rectangle as defined in worldspace.
    /// </summary>
    public OrientedRectangle Rectangle
    {
      get => _rectangle;
      private set => _rectangle = value;
    }

    /// <summary>
    /// The original projection plane.
    /// </summary>
    public OrientedPlane OriginalProjectionPlane => _originalProjectionPlane;

    /// <summary>
    /// Determines wether the Rectangle was initialized.
    /// </summary>
    public bool RectangleIsInitialized
    {
      get => _rectangleIsInitialized;
      private set => _rectangleIsInitialized = value;
    }


    /// <summary>
    /// Initializes an new rectangle context, using all data of the referneced model and backdrop.
    /// </summary>
    public RectangleContext(RectangleParams rectangleParams)
    {
      Rectangle = rectangleParams.Rectangle;
      _originalProjectionPlane = rectangleParams.OriginalProjectionPlane;
      _originalProjectionTransformation = OriginalProjectionPlane.GetToWorldTransformation();

      mapControlPointsToProjection = rectangleParams.MapControlPointsToProjection;

      var getProjectionPlane = rectangleParams.GetProjectionPlane;
      // Both delegates are required. They are called on every coordinate mapping and for the
      // rotation handle position.
      this.getProjectionPlane = getProjectionPlane ?? throw new ArgumentNullException(nameof(rectangleParams.GetProjectionPlane));
      this.getSceneResolution = rectangleParams.GetSceneResolution ?? throw new ArgumentNullException(nameof(rectangleParams.GetSceneResolution));

      RotationControlPoint.PropertyChanged += OnRotationControlPointPropertyChanged;
      InitOrUpdateRectangle(Rectangle, RectangleMessageBehavior.UpdateIfChanged);
    }

    /// <summary>
    /// Initializes or updates the rectangle.
    /// </summary>
    /// <param name="behavior">Determines how the change event is raised.</param>
    public void InitOrUpdateRectangle(OrientedRectangle rectangle, RectangleMessageBehavior behavior)
    {
      // The five handles are created only once. Later calls reuse them, and index 4 duplicates the
      // left upper corner to close the outline.
      if (!ControlPoints.Any())
      {
        var position = WorldToProjection(rectangle.P);
        ControlPoints = new List<ControlPoint>
        {
          CreateInitialControlPoint(position),
          CreateInitialControlPoint(position + rectangle.U),
          CreateInitialControlPoint(position + rectangle.U + rectangle.V),
          CreateInitialControlPoint(position + rectangle.V),
          CreateInitialControlPoint(position),
        };
      }

      Rectangle = rectangle;
      UpdateControlPoints(behavior);
      // A rectangle equal to the default one counts as not initialized.
      RectangleIsInitialized = !Equals(Rectangle, _defaultRectangle);
    }


    /// <summary>
    /// Creates an initial control point, which contains handling for change-events.
    /// </summary>
    private ControlPoint CreateInitialControlPoint(Point3D position)
    {
      var cp = new ControlPoint(position);
      cp.PropertyChanged += OnCornerControlPointPropertyChanged; return cp;
    }

    /// <summary>
    /// Gets fired whenever the rectangle field gets changed.
    /// </summary>
    public event EventHandler<RectangleCorner> RectangleChangedEvent
    {
      add => _rectangleChangedEvent = OwsWeakMulticastDelegate.CombineUnique(_rectangleChangedEvent, value);
      remove => _rectangleChangedEvent = OwsWeakMulticastDelegate.Remove(_rectangleChangedEvent, value);
    }

    /// <summary>
    /// The left upper controlPoint of this rectangle.
    /// </summary>
    public ControlPoint LeftUpperControlPoint => ControlPoints[0];
    /// <summary>
    /// The closer of the left upper controlPoint.
    /// </summary>
    private ControlPoint LeftUpperCloser => ControlPoints[4];
    /// <summary>
    /// The righ upper controlPoint of this rectangle.
    /// </summary>
    public ControlPoint RightUpperControlPoint => ControlPoints[1];
    /// <summary>
    /// The right lower controlPoint of this rectangle.
    /// </summary>
    public ControlPoint RightLowerControlPoint => ControlPoints[2];
    /// <summary>
    /// The left lower controlPoint of this rectangle.
    /// </summary>
    public ControlPoint LeftLowerControlPoint => ControlPoints[3];



    /// <summary>
    /// The center of the rectangle in it's original world size.
    /// </summary>
    public Point3D CenterWorld
    {
      get
      {
        var rect = OriginalRectangleWorld;
        return rect.P + rect.U / 2 + rect.V / 2;
      }
    }


    /// <summary>
    /// The center of the rectangle in projection space.
    /// </summary>
    public Point3D CenterProjection => WorldToProjection(Rectangle.P) - Anchor + Rectangle.U / 2 + Rectangle.V / 2;


    /// <summary>
    /// The original rectangle in worldspace. No backdrop-transformation are involved.
    /// </summary>
    public OrientedRectangle OriginalRectangleWorld
    {
      get
      {
        var pos = Rectangle.P;
        var transformation = _originalProjectionTransformation;
        // The anchor is mapped with the original projection transformation, while P is used
        // unmapped.
        var translatedAnchor = transformation.Transform(Anchor);
        pos = pos - translatedAnchor;

        var result = new OrientedRectangle();
        result.P = pos;
        result.U = transformation.Transform(Rectangle.U);
        result.V = transformation.Transform(Rectangle.V);
        return result;
      }
    }

    /// <summary>
    /// Calculates the normalvector to the plane spanned by the rects U- and V-Vectors
    /// </summary>
    public virtual Vector3D CalcNormalVector()
    {
      return Vector3D.CrossProduct(Rectangle.U, Rectangle.V);
    }

    /// <summary>
    /// AnchorSource function of the left upper corner. Returns the default vector.
    /// </summary>
    private Vector3D DefaultAnchorSource(OrientedRectangle rect)
    {
      // The field is never assigned, so this gives a zero vector and places the anchor at the left
      // upper corner.
      return _defaultVector;
    }


    /// <summary>
    /// The original anchor Function. Delivers the default anchor.
    /// </summary>
    private Func<OrientedRectangle, Vector3D> AnchorSource { get; set; } = rect => rect.U / 2 + rect.V / 2;

    /// <summary>
    /// Anchor of the Rectangle. Defines the base of the vectors.
    /// </summary>
    public Vector3D Anchor => AnchorSource(Rectangle);
    /// <summary>
    /// Sets another anchor of the rectangle. The center remains the same.
    /// </summary>
    /// <param name="anchorDelegate"></param>
    /// <param name="moveRectangleToAnchor"></param>
    private void SetAnchor(Func<OrientedRectangle, Vector3D> anchorDelegate, bool moveRectangleToAnchor, RectangleMessageBehavior? messageBehavior) {
      // The old anchor is read before AnchorSource is swapped, because Anchor is computed from the
      // delegate.
      var oldAnchor = Anchor;
      AnchorSource = anchorDelegate;
      var newAnchor = Anchor;

      //Rectangle shall remain its position in space, (we're fiddling with the anchor)
      if (!moveRectangleToAnchor)
      {
        Rectangle = new OrientedRectangle 
        { 
          P = Rectangle.P + ProjectionToWorld(newAnchor - oldAnchor), 
          U = Rectangle.U, 
          V = Rectangle.V 
        };
      }
      
      // When the rectangle is moved to the anchor, a ForceUpdate is the default, so listeners are
      // notified even if the handles end up unchanged.
      UpdateControlPoints(messageBehavior ?? (moveRectangleToAnchor ? RectangleMessageBehavior.ForceUpdate : RectangleMessageBehavior.UpdateIfChanged));
    }

    /// <summary>
    /// Sets the anchor to the left upper corner of the rectangle.
    /// </summary>
    /// <param name="moveRectangleToAnchor"></param>
    public void SetAnchorToLeftUpper(bool moveRectangleToAnchor, RectangleMessageBehavior? messageBehavior = null) {
      SetAnchor(DefaultAnchorSource, moveRectangleToAnchor, messageBehavior);
    }

    /// <summary>
    /// Sets the anchor to the right upper corner of the rectangle.
    /// </summary>
    /// <param name="moveRectangleToAnchor"></param>
    public void SetAnchorToRightUpper(bool moveRectangleToAnchor, RectangleMessageBehavior? messageBehavior = null) {
      SetAnchor(rect => rect.U, moveRectangleToAnchor, messageBehavior);
    }

    /// <summary>
    /// Sets the anchor to the left lower corner of the rectangle.
    /// </summary>
    /// <param name="moveRectangleToAnchor"></param>
    public void SetAnchorToLeftLower(bool moveRectangleToAnchor, RectangleMessageBehavior? messageBehavior = null) {
      SetAnchor(rect => rect.V, moveRectangleToAnchor, messageBehavior);
    }

    /// <summary>
    /// Sets the anchor to the right lower corner of the rectangle.
    /// </summary>
    /// <param name="moveRectangleToAnchor"></param>
    public void SetAnchorToRightLower(bool moveRectangleToAnchor, RectangleMessageBehavior? messageBehavior = null) {
      SetAnchor(rect => rect.V + rect.U, moveRectangleToAnchor, messageBehavior);
    }


    /// <summary>
    /// Sets the anchor to the center of the rectangle.
    /// </summary>
    /// <param name="moveRectangleToAnchor"></param>
    public void SetAnchorToCenter(bool moveRectangleToAnchor, RectangleMessageBehavior? messageBehavior = null) {
      SetAnchor(rect => rect.U / 2 + rect.V / 2, moveRectangleToAnchor, messageBehavior);
    }


    /// <summary>
    /// Describes the position of the rotaionControlPoint
    /// </summary>
    private Point3D RotationPointPosition => (WorldToProjection(Rectangle.P) - Anchor) + (Rectangle.U / 2) - (Rectangle.V / Rectangle.V.Length * 15) * (getSceneResolution?.Invoke() ?? 1);

    /// <summary>
    /// Gets fired, whenever the rotation controlPoint gets changed. Determines any rotation.
    /// </summary>
    private void OnRotationControlPointPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
      UpdateRotationControlPoint();
    }


    #region external change handling

    protected override void OnBeforePositionChanges(ControlPoint controlPoint, Point3D newPosition)
    {
      base.OnBeforePositionChanges(controlPoint, newPosition);
      // Corner handling is detached while the base class repositions the handle externally, so the
      // intermediate position does not trigger a resize.
      controlPoint.PropertyChanged -= OnCornerControlPointPropertyChanged;
    }

    protected override void OnAfterPositionChanges(ControlPoint controlPoint)
    {
      base.OnAfterPositionChanges(controlPoint);
      // After an external move, the whole rectangle follows the left upper handle as a
      // translation.
      UpdateDependentCornerControlPointsOf(RectangleCorner.All, behavior: RectangleMessageBehavior.UpdateIfChanged);
      // Removing before adding keeps exactly one subscription, even if the handler was already
      // attached.
      controlPoint.PropertyChanged -= OnCornerControlPointPropertyChanged;
      controlPoint.PropertyChanged += OnCornerControlPointPropertyChanged;
    }

    /// <summary>
    /// Gets fired whenever any controlPoint of the rectangle changes its position.
    /// </summary>
    private void OnCornerControlPointPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
      // The closer and any point not from this context map to a corner that changes no geometry.
      // Only a resync happens then.
      var corner = GetCorner(sender as ControlPoint);
      UpdateDependentCornerControlPointsOf(corner, behavior: RectangleMessageBehavior.UpdateIfChanged);
    }

    #endregion

    /// <summary>
    /// Raises the RectangleChangedEvent.
    /// </summary>
    private void RaiseRectangleChangedEvent(RectangleCorner corner)
    {
      _rectangleChangedEvent?.InvokeSafe(new object[] { this, corner });
    }


    /// <summary>
    /// Updates the RotationControlPoint.
    /// </summary>
    private void UpdateRotationControlPoint()
    {
      // This runs only when the handle was dragged away from its computed place. A resync sets the
      // handle to RotationPointPosition, so it returns here.
      if (!ControlPointChanged(RotationControlPoint, RotationPointPosition)) return;

      var normal = CalcNormalVector();
      var position = CenterProjection;
      var v1 = RotationControlPoint.Position - position;
      var refVector = new Vector3D(0, 1, 0);
      try
      {
        // Within 7.5 degrees of 0, 90, 180 or 270, the drag snaps to that exact angle by replacing
        // v1 with the reference axis rotated by the snap angle.
        var angle = QuatatoMath.IsAngleInRange(QuatatoMath.CalculateAngleBetweenVectors(v1, refVector, normal), 7.5, new double[] { 0, 90, 180, 270 });
        if (angle != null)
        {
          Matrix3D transformation = Matrix3D.Identity;
          transformation.RotateAt(new Quaternion(normal, -(double)angle), CenterProjection);
          v1 = transformation.Transform(refVector);
        }
        // The angle between the dragged direction and the handle's current position becomes the
        // rotation step, applied about the center.
        double relativeAngle = QuatatoMath.CalculateAngleBetweenVectors(v1, RotationPointPosition - position, normal);
        UpdateRotation(-relativeAngle, CenterProjection);
      }
      catch (ArithmeticException) { }
    }

    /// <summary>
    /// Updates the rotation of the rectangle applying a new angle and a new anchor
    /// </summary>
    /// <param name="relativeAngle">The new angle to use</param>
    /// <param name="rotationAnchor">The new anchor to use</param>
    public void UpdateRotation(double relativeAngle, Point3D rotationAnchor)
    {
      var axis = CalcNormalVector();
      // A zero normal, where U and V are parallel or zero, gives no rotation axis, so nothing is
      // rotated.
      if (axis == new Vector3D()) return;

      Matrix3D rotation = Matrix3D.Identity;
      rotation.RotateAt(new Quaternion(axis, relativeAngle), rotationAnchor);

      //Transform all points with the current matrix
      var position = ProjectionToWorld(rotation.Transform(WorldToProjection(Rectangle.P)));
      var U = rotation.Transform(Rectangle.U);
      var V = rotation.Transform(Rectangle.V);
      Rectangle = new OrientedRectangle { P = position, U = U, V = V };

      UpdateDependentCornerControlPointsOf(RectangleCorner.Rotation);
    }

    /// <summary>
    /// Updates all fields.
    /// </summary>
    public void UpdateControlPoints(RectangleMessageBehavior behavior)
    {
      UpdateDependentCornerControlPointsOf(RectangleCorner.Undefined, behavior: behavior);
    }


    /// <summary>
    /// Transforms a point from world space to backdrop-Immortal space
    /// </summary>
    private Point3D WorldToProjection(Point3D point)
    {        
      if (!mapControlPointsToProjection)
        return point;
      
      var projectionPlane = getProjectionPlane();
      Matrix3D invTransformation = projectionPlane.GetToWorldTransformation();
      // The inverse transformation is rebuilt on every call, because the projection plane may
      // change between calls.
      invTransformation.Invert();
      return invTransformation.Transform(point);
    }


    /// <summary>
    /// Transforms a vector from world space to backdrop-Immortal space
    /// </summary>
    private Vector3D WorldToProjection(Vector3D point)
    {
      if (!mapControlPointsToProjection)
        return point;

      var projectionPlane = getProjectionPlane();
      Matrix3D invTransformation = projectionPlane.GetToWorldTransformation();
      invTransformation.Invert();
      return invTransformation.Transform(point);
    }

    /// <summary>
    /// Transforms a point from backdrop-immortal space to world space
    /// </summary>
    private Point3D ProjectionToWorld(Point3D point)
    {
      if (!mapControlPointsToProjection)
        return point;

      var projectionPlane = getProjectionPlane();
      Matrix3D transformation = projectionPlane.GetToWorldTransformation();
      return transformation.Transform(point);
    }

    /// <summary>
    /// Transforms a vector from backdrop-immortal space to world space
    /// </summary>
    private Vector3D ProjectionToWorld(Vector3D point)
    {
      if (!mapControlPointsToProjection)
        return point;

      var projectionPlane = getProjectionPlane();
      Matrix3D transformation = projectionPlane.GetToWorldTransformation();
      return transformation.Transform(point);
    }


    /// <summary>
    /// Determines wether an update is allowed to proceed.
    /// </summary>
    protected virtual bool CanUpdateRectangle(OrientedRectangle newRectangle)
    {
      return true;
    }


    /// <summary>
    /// Updates all dependant control points associated with the controlPoint referenced by the trigger.
    /// </summary>
    /// <param name="trigger">The corner whose controlPoint was moved.</param>
    /// <param name="behavior">Determines how the change event is raised.</param>
    private void UpdateDependentCornerControlPointsOf(RectangleCorner trigger, RectangleMessageBehavior behavior = RectangleMessageBehavior.UpdateIfChanged)
    {
      var handler = new CacheHelper();

      handler.lenU = Rectangle.U.Length;
      handler.lenV = Rectangle.V.Length;
      // Anchor expressed as fractions of U and V, e.g. the center anchor gives (0.5, 0.5) and the
      // right lower anchor gives (1, 1). The Z component is unused. The lengths are magnitudes, so
      // an anchor lying against U or V still gives a positive fraction. A zero-length U or V
      // yields NaN or infinity, which ControlPointChanged later rejects.
      Vector3D relativeAnchor = new Vector3D(ProjectOntoU(Anchor, ref handler).Length / handler.lenU, ProjectOntoV(Anchor, ref handler).Length / handler.lenV, 1);
      // The left upper corner in projection space. P is stored relative to the anchor, so the
      // anchor is subtracted here.
      Point3D lu = WorldToProjection(Rectangle.P) - Anchor;
      OrientedRectangle rect = _defaultRectangle;


      #region all

      if (trigger == RectangleCorner.All)
      {
        Point3D reference = LeftUpperControlPoint.Position;
        var v = reference - lu;
        var (xVector, yVector) = CalcCoordinatesOfVector(v, ref handler);

        OrientedRectangle newRect = new OrientedRectangle();

        // A move of the whole rectangle translates P only. The size stays as it is, and the delta
        // is read from the left upper handle.
        newRect.P = Rectangle.P + ProjectionToWorld(xVector + yVector);
        newRect.U = Rectangle.U;
        newRect.V = Rectangle.V;

        rect = newRect;
      }
      #endregion

      #region lu

      if (trigger == RectangleCorner.LeftUpper)
      {
        Point3D reference = LeftUpperControlPoint.Position;
        var v = reference - lu;
        var (xVector, yVector) = CalcCoordinatesOfVector(v, ref handler);

        OrientedRectangle newRect = new OrientedRectangle();

        // Moving the left upper handle by (x, y) shrinks U and V by that amount, and P shifts by
        // the part of the move not taken by the anchor. With a center anchor, P moves by half of x
        // and half of y.
        newRect.P = Rectangle.P + ProjectionToWorld(xVector * (1 - relativeAnchor.X) + yVector * (1 - relativeAnchor.Y));
        newRect.U = Rectangle.U - xVector;
        newRect.V = Rectangle.V - yVector;

        rect = newRect;
      }
      #endregion

      #region ru
      if (trigger == RectangleCorner.RightUpper)
      {
        // Subtracting U maps the handle back onto the left upper origin, so the same delta math as
        // the left upper case applies.
        Point3D reference = RightUpperControlPoint.Position - Rectangle.U;
        var v = reference - lu;
        var (xVector, yVector) = CalcCoordinatesOfVector(v, ref handler);

        OrientedRectangle newRect = new OrientedRectangle();

        // The right upper handle grows U, so P follows the anchor fraction along U and the
        // complement along V. The other corners mirror this pattern.
        newRect.P = Rectangle.P + ProjectionToWorld(xVector * relativeAnchor.X + yVector * (1 - relativeAnchor.Y));
        newRect.U = Rectangle.U + xVector;
        newRect.V = Rectangle.V - yVector;

        rect = newRect;
      }
      #endregion

      #region lo
      if (trigger == RectangleCorner.LeftLower)
      {
        // Subtracting V maps the lower left handle back onto the left upper origin before the
        // delta is computed.
        Point3D reference = LeftLowerControlPoint.Position - Rectangle.V;
        var v = reference - lu;
        var (xVector, yVector) = CalcCoordinatesOfVector(v, ref handler);

        OrientedRectangle newRect = new OrientedRectangle();

        newRect.P = Rectangle.P + ProjectionToWorld(xVector * (1 - relativeAnchor.X) + yVector * relativeAnchor.Y);
        newRect.U = Rectangle.U - xVector;
        newRect.V = Rectangle.V + yVector;

        rect = newRect;
      }
      #endregion


      #region ro
      if (trigger == RectangleCorner.RightLower)
      {
        // Subtracting U and V maps the right lower handle back onto the left upper origin.
        Point3D reference = RightLowerControlPoint.Position - Rectangle.U - Rectangle.V;
        var v = reference - lu;
        var (xVector, yVector) = CalcCoordinatesOfVector(v, ref handler);

        OrientedRectangle newRect = new OrientedRectangle();

        newRect.P = Rectangle.P + ProjectionToWorld(xVector * relativeAnchor.X + yVector * relativeAnchor.Y);
        newRect.U = Rectangle.U + xVector;
        newRect.V = Rectangle.V + yVector;

        rect = newRect;
      }


      #endregion
      //Commit changes
      if (!rect.Equals(_defaultRectangle) && CanUpdateRectangle(rect))
      {
        Rectangle = rect;
      }

      var newLeftUpper = WorldToProjection(Rectangle.P) - Anchor;
      PropertyChangedEventHandler eventHandler = OnCornerControlPointPropertyChanged;
      // The bitwise | is used instead of || so every handle is updated even after the first one
      // reports a change.
      var changed =
        UpdateControlPointIfNecessary(LeftUpperControlPoint, newLeftUpper, eventHandler) |
        UpdateControlPointIfNecessary(RightUpperControlPoint, newLeftUpper + Rectangle.U, eventHandler) |
        UpdateControlPointIfNecessary(RightLowerControlPoint, newLeftUpper + Rectangle.U + Rectangle.V, eventHandler) |
        UpdateControlPointIfNecessary(LeftLowerControlPoint, newLeftUpper + Rectangle.V, eventHandler) |
        UpdateControlPointIfNecessary(LeftUpperCloser, newLeftUpper, eventHandler) |
        UpdateControlPointIfNecessary(RotationControlPoint, RotationPointPosition, new PropertyChangedEventHandler(OnRotationControlPointPropertyChanged));

      // PreventUpdate suppresses the event even when something changed. ForceUpdate raises it even
      // when nothing changed.
      if ((behavior == RectangleMessageBehavior.ForceUpdate || changed) && behavior != RectangleMessageBehavior.PreventUpdate)
      {
        //Something changed, raise our own event
        RaiseRectangleChangedEvent(trigger);
      }
    }

    /// <summary>
    /// Determines wether a controlPoint changed its position to a valid value.
    /// </summary>
    private static bool ControlPointChanged(ControlPoint controlPoint, Point3D value)
    {
      // Each handle is moved with its own handler detached, so repositioning it does not recurse
      // into another rectangle update.
      Point3D old = controlPoint.Position;

      // A position that is only almost equal, or that is NaN or infinite, counts as unchanged.
      // This keeps degenerate rectangles from moving the handles.
      if (!old.X.AlmostEqual(value.X) ||
          !old.Y.AlmostEqual(value.Y) ||
          !old.Z.AlmostEqual(value.Z))
        return !double.IsNaN(value.X) && !double.IsNaN(value.Y) && !double.IsNaN(value.Z) &&
               !double.IsInfinity(value.X) && !double.IsInfinity(value.Y) && !double.IsInfinity(value.Z);
      return false;
    }

    /// <summary>
    /// Updates a control point silently
    /// </summary>
    private static void UpdateControlPointSilently(ControlPoint controlPoint, Point3D value, PropertyChangedEventHandler eventHandler)
    {
      controlPoint.PropertyChanged -= eventHandler;
      controlPoint.Position = value;
      controlPoint.PropertyChanged += eventHandler;
    }

    /// <summary>
    /// Updates a control point silently, if necessary.
    /// </summary>
    /// <param name="eventHandler">The eventhandlerMethod to refresh.</param>
    private static bool UpdateControlPointIfNecessary(ControlPoint controlPoint, Point3D value, PropertyChangedEventHandler eventHandler)
    {
      if (ControlPointChanged(controlPoint, value))
      {
        UpdateControlPointSilently(controlPoint, value, eventHandler);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Retrieves the corner of the provided controlPoint
    /// </summary>
    public RectangleCorner GetCorner(ControlPoint controlPoint)
    {
      RectangleCorner corner = RectangleCorner.Undefined;
      // Before the handles exist, no point is classified.
      if (ControlPoints.Count != 5) return corner;
      if (controlPoint == LeftUpperControlPoint)
        corner = RectangleCorner.LeftUpper;
      else if (controlPoint == LeftLowerControlPoint)
        corner = RectangleCorner.LeftLower;
      else if (controlPoint == RightUpperControlPoint)
        corner = RectangleCorner.RightUpper;
      else if (controlPoint == RightLowerControlPoint)
        corner = RectangleCorner.RightLower;
      else if (controlPoint == LeftUpperCloser)
        corner = RectangleCorner.LeftUpperCloser;
      return corner;
    }

    /// <summary>
    /// Projects a vector onto the U-Vector of the rectangle.
    /// </summary>
    private Vector3D ProjectOntoU(Vector3D vectorToProject, ref CacheHelper ch)
    {
      var xLen = Vector3D.DotProduct(vectorToProject, Rectangle.U) / ch.lenU;
      return Rectangle.U / ch.lenU * xLen;
    }

    /// <summary>
    /// Projects a vector onto the V-Vector of the rectangle.
    /// </summary>
    private Vector3D ProjectOntoV(Vector3D vectorToProject, ref CacheHelper ch)
    {
      var yLen = Vector3D.DotProduct(vectorToProject, Rectangle.V) / ch.lenV;
      return Rectangle.V / ch.lenV * yLen;
    }


    /// <summary>
    /// Calculates the x- and y-Vectors that can be projected onto the U- and V-Vectors of the rectangle.
    /// </summary>
    private (Vector3D xVector, Vector3D yVector) CalcCoordinatesOfVector(Vector3D vectorToProject, ref CacheHelper ch)
    {
      var yLen = Vector3D.DotProduct(vectorToProject, Rectangle.V) / ch.lenV;
      var xLen = Vector3D.DotProduct(vectorToProject, Rectangle.U) / ch.lenU;
      return (Rectangle.U / ch.lenU * xLen, Rectangle.V / ch.lenV * yLen);
    }
  }
}
