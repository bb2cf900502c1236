/*
 * Shows user-entered text inside a movable, rotatable rectangle in a 2D scene and keeps the box
 * size and the font size in step. The constructor subscribes to the context's rectangle and text
 * events and creates an interactor and a child anchored-text model that draws the text. New text
 * resizes the box to the text through FitBoxToText; a dragged corner resizes the text to the box
 * through FitTextToBox. Both measure the text with CalcTextAABB, and the result is written back to
 * the context as TextSize and TextMode, either Horizontal or Diffusion. Each render pass
 * re-rotates the box after projection or zoom changes, refits after resolution changes and copies
 * color, visibility, rotation and position to the child.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Domain.Context;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.Interactors;

namespace Evvovik.Quatato.Visualization.SceneModels
{
    public partial class SceneModelFreeText:
        SceneModelRectangle<FreeTextContext, Scene2D, InteractorFreeText>,
        IFreeTextInteractor
    {
        /// <summary>
        /// Read from PresentationConfiguration on each access; FitTextToBox rescales it for the
        /// current scene resolution.
        /// </summary>
        private double _defaultTextSize => PresentationConfiguration.AnnotationFontSize;

        public ArgbColor TextColor
        {
            get => _textColor;
            set => _textColor = value;
        }


        /// <summary>
        /// Event handlers are attached first; a text size of about zero is replaced by the
        /// configured default so the child never starts with a zero font.
        /// </summary>
        public SceneModelFreeText(SceneModelConfig<Scene2D> config, FreeTextContext freeTextContext) : base(config, freeTextContext)
        {
            Context.RectangleChangedEvent += FreeTextContext_RectangleChangedEvent;
            Context.TextChangedEvent += FreeTextContext_TextChangedEvent;
            if (Context.TextSize.AlmostEqual(0))
            {
                Context.TextSize = _defaultTextSize;
            }

            Interactor = new InteractorFreeText(new PriorityInfo(10000), Scene, freeTextContext.InputRequestDispatcher, this);
            Interactor.Selectable = this;

            // The child draws the text centered with a 3-unit margin in non-patient space, and it
            // takes no input itself, so hits reach this model's interactor.
            _sceneModelAnchoredText = new SceneModelAnchoredText(ConfigFactory.GetNext(), Context, false, this)
            {
                PositionIsInPatientSpace = false,
                EnableAutomaticEdgeSticking = false,
                Alignment = CornerPosition.CenterCenter,
                AlignmentMargin = new Thickness(3, 3, 3, 3),
                EnableInteracting = false
            };

            _sceneModelAnchoredText.Text.Color = new ArgbColor(Colors.White);
            _sceneModelAnchoredText.Text.Typeface = new Typeface("Arial");
            _sceneModelAnchoredText.Text.Size = Context.TextSize;

            // The center anchor is set before the first text update; the text graphics are filled
            // at once only for an already complete model.
            freeTextContext.SetAnchorToCenter(false, RectangleMessageBehavior.ApplyToMyself);
            
            if (IsComplete)
            {
                InitOrUpdateTextGraphics();
            }
        }

        private InteractorFreeText GetInteractor()
        {
            return new InteractorFreeText(new PriorityInfo(10000), Scene, Context.InputRequestDispatcher, this);
        }


        /// <summary>
        /// Only corner triggers refit the text, with mode switching allowed; other triggers leave
        /// the font size as it is.
        /// </summary>
        private void FreeTextContext_RectangleChangedEvent(object sender, RectangleCorner trigger)
        {
            // resize text when rectangle changes
            if (trigger == RectangleCorner.Rightupper || 
                trigger == RectangleCorner.Rightlower || 
                trigger == RectangleCorner.Leftupper || 
                trigger == RectangleCorner.Leftlower)
            {
                FitTextToBox(true);
            }
        }


        /// <summary>
        /// An empty old text marks the first entry, which makes FitBoxToText run its one-time
        /// placement of the box.
        /// </summary>
        private void FreeTextContext_TextChangedEvent(object sender, (string oldText, string newText) args)
        {
            InitOrUpdateTextGraphics();

            FitBoxToText(string.IsNullOrEmpty(args.oldText));
        }


        /// <summary>
        /// Copies text and size from the context to the child, which CalcTextAABB then measures.
        /// </summary>
        private void InitOrUpdateTextGraphics()
        {
            // init/update text
            _sceneModelAnchoredText.Text.Text = Context.UserText;
            _sceneModelAnchoredText.Text.Size = Context.TextSize;
        }


        /// <summary>
        /// Measures the child's text in pixels, wrapped to the box's pixel width when fitWidthToBox
        /// is set, and pads it by 8 px in width and 3 px in height, so 100x20 px text gives 108x23
        /// px. P is moved on the framebuffer by that width and by that height separately, both
        /// points are mapped back to projection space, and the offsets from P are rotated by the
        /// negative text angle to give the edge vectors U and V.
        /// </summary>
        private OrientedRectangle CalcTextAABB(bool fitWidthToBox)
        {
            // calc width/height according to current font size
            double rotAngle = _sceneModelAnchoredText.RotationAngle;
            int maxWidth = 0;
            if (fitWidthToBox)
            {
                maxWidth = (int) CalcRectangleDimensionsInPixel().Width;
            }

            Size size = _sceneModelAnchoredText.GetTextSizeInPixel(maxWidth);
            size.Width += 8;
            size.Height += 3;

            Point3D p = Context.Rectangle.P;
            Point origPos = Scene.PatientToFramebuffer(p);

            Point3D pInModelX = Scene.PatientToProjection(p);
            Vector3D tx1 = (Vector3D) pInModelX;
            Point widthPoint = new Point(origPos.X + size.Width, origPos.Y);
            Point3D txWidthInPatientSpace = Scene.FramebufferToProjection(widthPoint);
            Vector3D tx0x = (Vector3D) txWidthInPatientSpace;
            // Taking the origin's Z keeps the edge vectors free of any depth component.
            tx0x.Z = pInModelX.Z;

            Point heightPoint = new Point(origPos.X, origPos.Y + size.Height);
            Point3D txHeightInPatientSpace = Scene.FramebufferToProjection(heightPoint);
            Vector3D tx0y = (Vector3D) txHeightInPatientSpace;
            tx0y.Z = pInModelX.Z;

            Matrix3D invRotMat = Matrix3D.Identity;
            invRotMat.Rotate(new Quaternion(DirZ, -rotAngle));
            Vector3D tx2 = invRotMat.Transform(tx0x - tx1);
            Vector3D tx3 = invRotMat.Transform(tx0y - tx1);

            OrientedRectangle rect = new OrientedRectangle {P = p, U = tx2, V = tx3};
            return rect;
        }


        private void FitBoxToText(bool initialCall)
        {
            if (string.IsNullOrEmpty(_sceneModelAnchoredText.Text.Text))
            {
                return;
            }

            // Mode switching is allowed only while TextMode still holds the enum's default value.
            var allowTextModeSwitch = Context.TextMode == default(FreeTextMode);

            // align box anchor when text is entered
            Context.SetAnchorToLeftUpper(initialCall, RectangleMessageBehavior.ApplyToMyself);
            // The first box fits the unwrapped text and is anchored at its left-upper corner.
            OrientedRectangle aabb = CalcTextAABB(false);
            Context.InitOrUpdateRectangle(aabb, RectangleMessageBehavior.ApplyToMyself);

            // On first entry the anchor may move to another corner according to which corners lie
            // inside the ROI, so the box grows away from the viewport edge; quadrants other than
            // 1, 2 and 3 keep the left-upper anchor.
            if (initialCall)
            {
                // lowerBorderIsVisible is taken from the right-lower corner and is used only for
                // quadrant 3.
                var ru = Scene.IsPointInsideROI(Scene.ProjectionToCanvas(Context.RightUpperControlPoint.Position));
                var lowerBorderIsVisible = Scene.IsPointInsideROI(Scene.ProjectionToCanvas(Context.RightLowerControlPoint.Position));
                var ll = Scene.IsPointInsideROI(Scene.ProjectionToCanvas(Context.LeftLowerControlPoint.Position));
                int textPlacementQuadrant = CalcViewportQuadrantOfAnchor();
                if (textPlacementQuadrant == 1)
                {
                    if (!ru)
                    {
                        Context.SetAnchorToRightUpper(true, RectangleMessageBehavior.ApplyToMyself);
                    }
                }
                else if (textPlacementQuadrant == 2)
                {
                    // In quadrant 2: right-upper visible but left-lower not gives a left-lower
                    // anchor, the reverse gives right-upper, neither gives right-lower, and both
                    // visible keeps the anchor.
                    if (ru)
                    {
                        if (!ll)
                        {
                            Context.SetAnchorToLeftLower(true, RectangleMessageBehavior.ApplyToMyself);
                        }
                    }
                    else if (ll)
                    {
                        Context.SetAnchorToRightUpper(true, RectangleMessageBehavior.ApplyToMyself);
                    }
                    else
                    {
                        Context.SetAnchorToRightLower(true, RectangleMessageBehavior.ApplyToMyself);
                    }
                }
                else if (textPlacementQuadrant == 3)
                {
                    if (!lowerBorderIsVisible)
                    {
                        Context.SetAnchorToLeftLower(true, RectangleMessageBehavior.ApplyToMyself);
                    }
                }
            }

            // The text is refit only when the box had to shrink to stay inside the ROI.
            if (CheckBoundsForTextModeDiffusion(false))
            {
                FitTextToBox(allowTextModeSwitch);
            }

            // The local function writes to aabb, so this compares the wrapped height with the last
            // shrunk box. When wrapping is at least as tall, the wrapped box is taken, shrunk
            // vertically only and the text refit.
            OrientedRectangle fittedAabb = CalcTextAABB(true);
            if (fittedAabb.V.Length > aabb.V.Length || fittedAabb.V.Length.AlmostEqual(aabb.V.Length))
            {
                aabb = new OrientedRectangle
                {
                    P = fittedAabb.P,
                    U = fittedAabb.U,
                    V = fittedAabb.V
                };
                Context.InitOrUpdateRectangle(aabb, RectangleMessageBehavior.ApplyToMyself);
                CheckBoundsForTextModeDiffusion(true);
                FitTextToBox(allowTextModeSwitch);
            }

            // Restores the center anchor, the same one the constructor sets.
            Context.SetAnchorToCenter(false);

            // Shrinks the text box step by step until all of its corners are inside the visible region.
            // Returns true if the box was shrunk.
            bool CheckBoundsForTextModeDiffusion(bool verticallyOnly)
            {
                var boxWasShrunk = false;
                // Each pass scales the box by 0.99 toward its anchor, so the loop ends once all four
                // corners fall inside the ROI, or at once when the anchor itself lies outside it.
                // For example, 20 passes leave about 0.99^20, or 82%, of the starting size.
                while (true)
                {
                    bool ru = Scene.IsPointInsideROI(Scene.ProjectionToCanvas(Context.RightUpperControlPoint.Position));
                    bool lu = Scene.IsPointInsideROI(Scene.ProjectionToCanvas(Context.LeftUpperControlPoint.Position));
                    bool rl = Scene.IsPointInsideROI(Scene.ProjectionToCanvas(Context.RightLowerControlPoint.Position));
                    bool ll = Scene.IsPointInsideROI(Scene.ProjectionToCanvas(Context.LeftLowerControlPoint.Position));
                    if (ru && lu && rl && ll)
                    {
                        return boxWasShrunk;
                    }

                    if (!Scene.IsPointInsideROI(Scene.ProjectionToCanvas(Scene.PatientToProjection(Context.Rectangle.P))))
                    {
                        return boxWasShrunk;
                    }

                    bool shrinkWidth;
                    // Width shrinks outside vertical-only mode, or when both left corners or both
                    // right corners are outside. Otherwise the first entry shrinks height only,
                    // and later calls shrink width too only when the right-upper corner is
                    // outside.
                    if (!verticallyOnly || !(lu || ll) || !(ru || rl))
                    {
                        shrinkWidth = true;
                    }
                    else if (initialCall)
                    {
                        shrinkWidth = false;
                    }
                    else
                    {
                        shrinkWidth = !ru;
                    }

                    // This assigns the enclosing method's aabb, not a local copy.
                    aabb = new OrientedRectangle
                    {
                        P = Context.Rectangle.P,
                        U = shrinkWidth ? Context.Rectangle.U * 0.99 : Context.Rectangle.U,
                        V = Context.Rectangle.V * 0.99
                    };
                    Context.InitOrUpdateRectangle(aabb, RectangleMessageBehavior.ApplyToMyself);
                    boxWasShrunk = true;
                }
            }
        }


        /// <summary>
        /// Fits the text back into the given text box.
        /// </summary>
        /// <param name="allowTextModeSwitch">if true, the text mode may be switched depending on whether
        /// the text fits into the box</param>
        private void FitTextToBox(bool allowTextModeSwitch = false)
        {
            // The child's text object; size changes on it show directly in the drawn text.
            var text = _sceneModelAnchoredText.Text;
            var tm = Context.TextMode;
            if (string.IsNullOrEmpty(text.Text))
            {
                return;
            }

            // Scales the default for resolution changes since creation and divides by element
            // scaling, so default 12, initial resolution 1, current 0.5 and scaling 1 give 12 * 2
            // / 1 = 24.
            double defaultSize = _defaultTextSize * (Context.InitialSceneResolution / Scene.Resolution) /
                                 Scene.VisualElementScaling;
            // The width tolerance is multiplied by the box aspect ratio, so a box with U 40 and V
            // 10 needs four times the tolerance in width.
            double tolerance = Scene.Resolution * Scene.VisualElementScaling;
            double aspectRatio = Context.Rectangle.U.Length / Context.Rectangle.V.Length;
            // Positive differences mean the box is larger than the text.
            var (widthDiff, heightDiff) = CalcVerticalAndHorizontalDifferences();
            double step = 5;

            // the text doesn't fit into the box: go back to the default size
            if (widthDiff < 0 || heightDiff < 0)
            {
                if (text.Size > defaultSize)
                {
                    text.Size = defaultSize;
                    (widthDiff, heightDiff) = CalcVerticalAndHorizontalDifferences();
                }
            }

            // grow the text as long as it fits into the box
            if (widthDiff > tolerance * aspectRatio && heightDiff > tolerance)
            {
                do
                {
                    text.Size += step;
                    var (grownWidthDiff, grownHeightDiff) = CalcVerticalAndHorizontalDifferences();
                    if (grownWidthDiff < 0 || grownHeightDiff < 0)
                    {
                        text.Size -= step;
                        step /= 2;
                    }
                } while (step > 1e-5);
            }

            // Text that nearly fits at no less than the default size switches to Horizontal and
            // drops the child's fixed rectangle size.
            if (allowTextModeSwitch &&
                widthDiff > -tolerance * aspectRatio &&
                heightDiff > -tolerance &&
                text.Size >= defaultSize)
            {
                _sceneModelAnchoredText.RectangleSize = null;
                tm = FreeTextMode.Horizontal;
            }
            else if (allowTextModeSwitch || tm == FreeTextMode.Diffusion)
            {
                text.Size = defaultSize;
                Size maxBoxSize = CalcRectangleDimensionsInPixel();
                if (maxBoxSize.Width > 0 && maxBoxSize.Height > 0)
                {
                    _sceneModelAnchoredText.RectangleSize = new Size(maxBoxSize.Width, maxBoxSize.Height);
                }
                tm = FreeTextMode.Diffusion;
            }

            // The results are stored so the constructor and later fits start from them.
            Context.TextSize = text.Size;
            Context.TextMode = tm;
        }


        /// <summary>
        /// The child is activated after the base, and skipped if it has not been created.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            _sceneModelAnchoredText?.Activate();
        }


        /// <summary>
        /// True only while the flag is set and the model is still selected; SetSelected sets the
        /// flag.
        /// </summary>
        public bool IsInteractivelySelected
        {
            get
            {
                if (!_isInteractivelySelected) return false;
                return IsSelected;
            }
            set => _isInteractivelySelected = value;
        }


        /// <summary>
        /// Nothing is updated until the model is complete. Only the rectangle is shown while
        /// selected interactively or while the text is empty, and only when visible on the current
        /// plane.
        /// </summary>
        protected override void OnBeginRendering(object sender, EventArgs eventArgs)
        {
            if (!IsComplete)
            {
                return;
            }

            IsVisibleRectangleOnly = IsComplete &&
                                     (IsInteractivelySelected || string.IsNullOrEmpty(Context.UserText)) &&
                                     IsModelVisibleInProjection();

            base.OnBeginRendering(sender, eventArgs);
            
            UpdateRectangleScaleAndRotation();

            // A resolution change refits the text without allowing a mode switch and records the
            // new resolution.
            if (!_previousResolution.AlmostEqual(Scene.Resolution))
            {
                FitTextToBox();
                _previousResolution = Scene.Resolution;
            }

            _sceneModelAnchoredText.Text.Color = TextColor;
            bool visible = !string.IsNullOrEmpty(Context.UserText) && IsVisible && IsModelVisibleInProjection();
            _sceneModelAnchoredText.IsVisible = visible;
            // The child follows the rectangle's rotation and the context position each frame.
            _sceneModelAnchoredText.RotationAngle = CalcRectangleRotationAngle();
            _sceneModelAnchoredText.Position = Context.Position;
        }


        /// <summary>
        /// Control points are refreshed first. On non-slice 2D scenes, a projection or zoom change
        /// rotates the rectangle by the angle between its V vector mapped to world space through
        /// the current plane and through the previous plane, around the projected center.
        /// </summary>
        private void UpdateRectangleScaleAndRotation()
        {
            Context.UpdateControlPoints(default(RectangleMessageBehavior));

            Scene2D scene = Scene as Scene2D;

            if (!(scene is Scene2DSlice) && scene != null)
            {
                // A stored projection equal to _defaultProjection is also treated as unchanged.
                bool projectionUnchanged = _previousProjection.Equals(scene.ProjectionPlane) ||
                                           _previousProjection.Equals(_defaultProjection);
                if (!projectionUnchanged || !scene.ZoomFactor.AlmostEqual(_previousZoom))
                {
                    // to update aabb, we need the rotation matrix from the old projection plane to the current projection plane.
                    // we take the vectors of the rectangle, which were created in the old projection plane and transform them in patient space
                    var planeXy = Scene.ProjectionPlane;
                    var mnx0Xy = planeXy.GetToWorldTransformation();
                    Vector3D b1 = mnx0Xy.Transform(Context.Rectangle.V);
                    var mnx0ZAxisAligned = _previousProjection.GetToWorldTransformation();
                    Vector3D b2 = mnx0ZAxisAligned.Transform(Context.Rectangle.V);

                    double angle2 = QuatatoMath.CalculateAngleBetweenVectors(b1, b2, DirZ);

                    ((RectangleContext)Context).UpdateRotation(angle2, ((RectangleContext)Context).CenterProjection);
                }
            }

            // Stored for every scene type so the next frame compares against this one.
            _previousProjection = Scene.ProjectionPlane;
            _previousZoom = Scene.ZoomFactor;
        }


        private bool IsModelVisibleInProjection()
        {
            return IsModelVisibleOnPlane(Scene.ProjectionPlane.P, Scene.ProjectionPlane.DirN);
        }


        /// <summary>
        /// The model cannot be hit while it is not visible on the current projection plane.
        /// </summary>
        public override bool HitTest(Point point, double tolerance)
        {
            if (!IsModelVisibleInProjection())
            {
                return false;
            }

            return base.HitTest(point, tolerance);
        }


        protected override void OnDeactivate()
        {
            base.OnDeactivate();

            // Works on a local copy and skips deactivation when no child exists.
            var st = _sceneModelAnchoredText;
            if (st == null)
            {
                return;
            }
            st.Deactivate();
        }


        public override void SetSelected()
        {
            IsInteractivelySelected = true;
            base.SetSelected();
        }


        /// <summary>
        /// Returns signed differences between the box edges and the unwrapped text's edges, despite
        /// the tuple names. The magnitude is the length of the difference vector and the sign tells
        /// which edge is longer, so a box U of length 50 along a parallel text U of length 40 gives
        /// +10.
        /// </summary>
        private (double initialWidth, double initialHeight) CalcVerticalAndHorizontalDifferences()
        {
            OrientedRectangle aabbInitial = CalcTextAABB(false);
            // check if text has shrunk compared to the initial size
            var initialHorizontalDiff = (Context.Rectangle.U - aabbInitial.U).Length;
            OrientedRectangle actual = Context.Rectangle;
            var initialWidth = (initialHorizontalDiff) * Math.Sign(actual.U.Length - aabbInitial.U.Length);
            var initialVerticalDiff = (Context.Rectangle.V - aabbInitial.V).Length;
            actual = Context.Rectangle;
            var initialHeight = (initialVerticalDiff) * Math.Sign(actual.V.Length - aabbInitial.V.Length);
            return (initialWidth, initialHeight);
        }
    }
}
