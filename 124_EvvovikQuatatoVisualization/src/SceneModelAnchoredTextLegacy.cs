using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Infrastructure;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.Interactors;
using Evvovik.Quatato.Visualization.Renderers;
using Evvovik.Quatato.Visualization.Tools;

// ReSharper disable once CheckNamespace
namespace Evvovik.Quatato.Visualization
{
    public class SceneModelAnchoredTextLegacy : SceneModel<Scene>, IMovable, IHitTestPoint2D, IPosition3D
    {
        private readonly IPosition3D _anchor;
        private Vector3D _relativePos;
        private Size? _rectangleSize;
        private bool _textSizeInPixelIsDirty = true;
        private Size _textSizeInPixel;

        #region Events

        public event EventHandler<Point3D> PositionChangedEvent;

        #endregion Events


        public SceneModelAnchoredTextLegacy(SceneModelConfig<Scene> config, IPosition3D anchor)
            : base(config)
        {
            _anchor = anchor;
            Alignment = CornerPosition.CenterCenter;

            Text = new Text3D();
            Text.PropertyChanged += Text_PropertyChanged;
        }

        /// <summary>
        /// The text for this model
        /// </summary>
        public Text3D Text { get; }

        /// <summary>
        /// The visibility of the screen annotation
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// The position of the anchor at the bottom right corner in 3D space
        /// </summary>
        public Point3D ReferencePoint => Position;

        /// <summary>
        /// Indicates whether the reference point is in patient space
        /// </summary>
        public bool ReferencePointIsInPatientSpace => false;

        /// <summary>
        /// The position of the anchor at the bottom right corner in 3D space
        /// </summary>
        public Point3D Position
        {
            get
            {
                // The text keeps a fixed offset from the anchor, so it follows the anchor when the
                // anchor moves.
                return _anchor.Position + _relativePos;
            }

            set
            {
                // Only the offset is stored. The event reports the absolute point that was
                // requested.
                _relativePos = value - _anchor.Position;
                PositionChangedEvent?.Invoke(this, value);
            }
        }

        /// <summary>
        /// The rotation of the text around its anchor in degrees
        /// </summary>
        public double RotationAngle { get; set; }

        /// <summary>
        /// Specifies which corner of the drawn text rectangle is placed at this anchor.
        /// Note: This can only be changed when 2D scenes are visualized.
        /// </summary>
        public CornerPosition Alignment { get; set; }

        /// <summary>
        /// Specifies margins of the alignment corner with respect to the box around the text
        /// </summary>
        public Thickness AlignmentMargin { get; set; }

        /// <summary>
        /// When not null, the box around the text will have fixed size. Otherwise it will be calculated from the text itself according
        /// to the wrapping parameter in <see cref="Text"/>.
        ///  </summary>
        public Size? RectangleSize
        {
            get { return _rectangleSize; }
            set
            {
                // invalidate text size if rectangle size has changed
                if (value.HasValue)
                {
                    // fix negative or otherwise weird size
                    int newWidth = (int)value.Value.Width;
                    int newHeight = (int)value.Value.Height;

                    // Margins are taken out of the requested box before storing, so the stored
                    // size is the room left for the text itself. Example: width 200 with left and
                    // right margins of 10 each stores 180.
                    newWidth -= (int)(AlignmentMargin.Right + AlignmentMargin.Left);
                    newHeight -= (int)(AlignmentMargin.Bottom + AlignmentMargin.Top);

                    // If the margins leave no positive room, the incoming value is stored
                    // unchanged, without margins removed and without marking the measured size
                    // dirty.
                    if (newWidth > 0 && newHeight > 0)
                    {
                        value = new Size(newWidth, newHeight);

                        // Comparing against -1 when no size was set before forces the first real
                        // size to mark the measured text dirty. Only whole pixels count, so a
                        // change of less than one pixel keeps the cached measurement.
                        if (newWidth != (int)(_rectangleSize?.Width ?? -1) ||
                            newHeight != (int)(_rectangleSize?.Height ?? -1))
                        {
                            _textSizeInPixelIsDirty = true;
                        }
                    }
                }

                _rectangleSize = value;
            }
        }

        /// <summary>
        /// Tests if a 2D point in framebuffer coordinates hits the object
        /// </summary>
        /// <param name="point">the point to test in framebuffer coordinates (origin = bottom left)</param>
        /// <param name="tolerance">tolerance of the test in framebuffer pixels</param>
        /// <returns>True if the point is within tolerance of the object</returns>
        public bool HitTest(Point point, double tolerance)
        {
            if (!IsVisible)
                return false;

            if (string.IsNullOrEmpty(Text.Text))
                return false;

            // get bounding box of the text
            Rect rect = GetTextRectInFBCoords();

            // catch empty box early
            if (QuatatoFloatingPointExtensions.AlmostEqual(rect.Width, 0d) || QuatatoFloatingPointExtensions.AlmostEqual(rect.Height, 0d))
                return false;

            // construct shift to align text origin with actual anchor
            var shift = GetTextAlignmentShiftinFBCoords(Alignment);

            // construct transformation to move the box aroun its anchor
            Matrix mat = new Matrix();
            // The shift is applied before the rotation, so the box turns about the anchor point
            // rather than about its own corner. The renderer below also rotates the shift.
            mat.Translate(shift.X, shift.Y);
            mat.Rotate(RotationAngle);

            // calc distance vector from 0,0 box-coordinate range to the rect's location
            var diff = new Vector(rect.Left, rect.Top);

            // move to the origin
            rect.Offset(-diff);

            // transform box
            rect.Transform(mat);

            // move back
            rect.Offset(diff);

            // test
            return rect.Contains(Scene.CanvasPixelToFramebuffer(point));
        }

        /// <summary>
        /// Tests if the object is allowed to be moved to the specified target point.
        /// </summary>
        /// <param name="targetPoint">the point to move the object to (must be in patient coordinates)</param>
        /// <returns>True if it is possible to move the object to the specified location, False otherwise.</returns>
        public bool CanMoveTo(Point3D targetPoint)
        {
            // frontplane and backplane depends on current view direction
            var extent = Scene.SceneExtent;
            var box = extent.Box;
            // Depth is replaced by the extent's front Z, so only X and Y decide whether the move
            // is allowed whatever the view depth of the target.
            targetPoint = new Point3D(targetPoint.X, targetPoint.Y, extent.Box.Z);
            return box.Contains(targetPoint);
        }

        /// <summary>
        /// moves the object to the specified target point.
        /// </summary>
        /// <param name="targetPoint">the point to move the object to (must be in patient coordinates)</param>
        public void MoveTo(Point3D targetPoint)
        {
            Position = targetPoint;
        }

        protected override void OnActivate()
        {
            AddRenderer(new RendererText(RendererPriority, Scene,
                () =>
                {
                    if (!IsVisible)
                        return null;

                    // shift the anchor by the alignment offset, rotated around the view axis
                    Vector shift = GetTextAlignmentShiftinFBCoords(Alignment);
                    // The offset is taken as the difference of two mapped points, so only the
                    // direction and scale of the framebuffer-to-patient mapping count, not its
                    // origin.
                    Vector3D offset = Scene.FramebufferToPatient(new Point(shift.X, shift.Y)) - Scene.FramebufferToPatient(new Point(0, 0));
                    // The angle is negated here, matching the rotation used for the hit box in
                    // framebuffer space where the Y axis runs the other way.
                    var rotation = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), -RotationAngle));
                    offset = rotation.Transform(offset);
                    return Position + offset;
                },
                () => RotationAngle,
                () => IsVisible ? Text : null,
                () => RectangleSize,
                point => Scene.PatientToFramebuffer(point)
            ));

            // The drag interactor is registered only when interacting is enabled. Without it
            // MoveTo and CanMoveTo are reached only through direct calls.
            if (EnableInteracting) AddInteractor(new InteractorMovable(InteractorPriority, Scene, this));
        }

        private Vector GetTextAlignmentShiftinFBCoords(CornerPosition anchor)
        {
            var textSize = GetTextSizeInPixel();

            // The margin on the far side of the anchor is added to the offset, so a margin pushes
            // the box away from the anchor. Example: text 100x20 with right margin 5 gives an x
            // shift of -105 for the left-hand cases.
            double leftHelper = -textSize.Width - AlignmentMargin.Right;
            double upperHelper = -textSize.Height - AlignmentMargin.Bottom;
            double lowerHelper = AlignmentMargin.Top;
            double rightHelper = AlignmentMargin.Left;

            switch (anchor)
            {
                case CornerPosition.UpperLeft: return new Vector(leftHelper, upperHelper);
                case CornerPosition.UpperCenter: return new Vector(-textSize.Width / 2, upperHelper);
                case CornerPosition.UpperRight: return new Vector(rightHelper, upperHelper);
                case CornerPosition.Center: return new Vector(leftHelper, -textSize.Height / 2);
                case CornerPosition.CenterCenter: return new Vector(-textSize.Width / 2, -textSize.Height / 2);
                case CornerPosition.CenterRight: return new Vector(rightHelper, -textSize.Height / 2);
                case CornerPosition.LowerLeft: return new Vector(leftHelper, lowerHelper);
                case CornerPosition.LowerCenter: return new Vector(-textSize.Width / 2, lowerHelper);
                case CornerPosition.LowerRight: return new Vector(rightHelper, lowerHelper);
            }

            // Any value outside the listed cases applies no shift, so the box's origin sits on the
            // anchor.
            return new Vector();
        }

        /// <summary>
        /// gets the text rect of the text (not taking text alignment into account)
        /// </summary>
        /// <returns>the text rect in framebuffer coordinates (left/lower corner can be negative)</returns>
        private Rect GetTextRectInFBCoords()
        {
            if (Text == null)
                return new Rect(0, 0, 0, 0);

            var fbPos = Scene.PatientToFramebuffer(Position);

            // finally compute rect
            var textSize = GetTextSizeInPixel();

            // return rect
            return new Rect(fbPos.X, fbPos.Y, textSize.Width, textSize.Height);
        }

        public Size GetTextSizeInPixel()
        {
            if (_textSizeInPixelIsDirty)
            {
                // The flag is cleared before measuring, so the cached size is replaced by whatever
                // this call returns.
                _textSizeInPixelIsDirty = false;
                // The wrap width comes from the stored box size, which already has the margins
                // removed. With no box set it passes 0 as the maximum width.
                _textSizeInPixel = GetTextSizeInPixel((int?)RectangleSize?.Width ?? 0);
            }
            return _textSizeInPixel;
        }

        /// <summary>
        /// Calculates the size of the string in pixel using the text properties in this object.
        /// </summary>
        /// <param name="maxWidth">max width (all text lines are wrapped accordingly)</param>
        /// <returns>the pixel size</returns>
        public Size GetTextSizeInPixel(int maxWidth)
        {
            if (Text == null)
                return Size.Empty;

            var textSize = Scene.RenderDevice.Engine.CalculateTextRect(
                Text.Text, Text.Typeface, Text.Size, maxWidth);
            // The measured size is scaled by the scene's element scaling, so cached values go
            // stale if that scaling changes without a text or box change.
            textSize.Width *= Scene.VisualElementScaling;
            textSize.Height *= Scene.VisualElementScaling;
            return textSize;
        }

        void Text_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // calculate text bounds only once -> invalidate when a text property is changed
            if (args.PropertyName != "Color")
                _textSizeInPixelIsDirty = true;
        }

        protected override void Dispose(bool disposing)
        {
            // The text was created by this object and subscribed in the constructor, so the
            // handler is removed here to drop the reference.
            base.Dispose(disposing);
            if (disposing)
                Text.PropertyChanged -= Text_PropertyChanged;
        }
    }
}
