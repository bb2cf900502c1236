/*
 * Draws a focus-point crosshair on a 2D scene as up to four framebuffer-space segments: two
 * horizontal and two vertical, all through the projected Position. The config object carries the
 * flags and sizes, and SceneModelFocusPoint copies them once in its constructor. Visibility and
 * the per-axis interaction flags decide where each segment starts and ends. GetLines merges both
 * axes into one array for drawing with one pen. When RenderLinesSeparate reports true,
 * GetHorizontalLine and GetVerticalLine hand each axis out on its own together with that axis's
 * color. Lines are recomputed from the current Position and framebuffer size on every call.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Tools;
using Evvovik.Quatato.Utilities;


namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Immutable holder: every value is fixed by the constructor and only read back through the
    /// getters, here by SceneModelFocusPoint's constructor.
    /// </summary>
    public class SceneModelFocusPointConfig<TScene> : SceneModelConfig<TScene> where TScene : Scene2D
    {
        private readonly bool _isHorizontalAxisInteractionEnabled;
        private readonly bool _isVerticalAxisInteractionEnabled;
        private readonly bool _isEndoModusSliceRotation;
        /// <summary>
        /// Offsets and lengths are added to projected framebuffer coordinates, so they are in
        /// framebuffer units.
        /// </summary>
        private readonly double _focusPointLineCenterOffset;
        private readonly double _focusPointInteractionLineMaxLength;
        private readonly bool _isFocusPointDeactivated;
        private readonly double _lineThickness;

        public SceneModelFocusPointConfig(TScene scene,
            bool isHorizontalAxisInteractionEnabled, bool isVerticalAxisInteractionEnabled, bool isEndoModusSliceRotation, bool isFocusPointDeactivated,
            double focusPointLineCenterOffset, double focusPointInteractionLineMaxLength, double lineThickness) : base(scene)
        {
            _focusPointLineCenterOffset = focusPointLineCenterOffset;
            _focusPointInteractionLineMaxLength = focusPointInteractionLineMaxLength;
            _isHorizontalAxisInteractionEnabled = isHorizontalAxisInteractionEnabled;
            _isVerticalAxisInteractionEnabled = isVerticalAxisInteractionEnabled;
            _isEndoModusSliceRotation = isEndoModusSliceRotation;
            _isFocusPointDeactivated = isFocusPointDeactivated;
            _lineThickness = lineThickness;
        }

        public bool IsHorizontalAxisInteractionEnabled => _isHorizontalAxisInteractionEnabled;
        public bool IsVerticalAxisInteractionEnabled => _isVerticalAxisInteractionEnabled;
        public bool IsEndoModusSliceRotationEnabled => _isEndoModusSliceRotation;
        public double FocusPointLineCenterOffset => _focusPointLineCenterOffset;
        public double FocusPointInteractionLineMaxLength => _focusPointInteractionLineMaxLength;
        public bool IsFocusPointDeactivated => _isFocusPointDeactivated;
        public double LineThickness => _lineThickness;
    }

    public class SceneModelFocusPoint : SceneModelLines<Scene2D, Line2D>
    {
        /// <summary>
        /// Copied from the config and readonly, so these behaviour flags cannot change for the
        /// lifetime of the model.
        /// </summary>
        private readonly bool _isHorizontalAxisInteractionEnabled;
        private readonly bool _isVerticalAxisInteractionEnabled;
        private readonly bool _isFocusPointDeactivated;
        private readonly bool _isEndoModusSliceRotationEnabled;
        private readonly double _focusPointInteractionLineMaxLength;
        private readonly double _focusPointLineCenterOffset;
        /// <summary>
        /// Unlike the copied config values, thickness can change later; the FocusPointLineThickness
        /// setter keeps it in step with LinePen.
        /// </summary>
        private double _focusPointLineThickness;
        private System.Windows.Media.Color _focusPointColor;
        private System.Windows.Media.Color _focusPointHighlightedColor;
        private Evvovik.Quatato.Utilities.ArgbColor _verticalAxisColor;
        private Evvovik.Quatato.Utilities.ArgbColor _horizontalAxisColor;
        private SceneModelFocusPointVisibility _visibility;
        private bool _isHighlighted;

        /// <summary>
        /// Point in scene space; it is projected to framebuffer coordinates only when lines are
        /// built.
        /// </summary>
        private Point3D _position;

        public SceneModelFocusPoint(SceneModelFocusPointConfig<Scene2D> config) : base(config)
        {
            _isHorizontalAxisInteractionEnabled = config.IsHorizontalAxisInteractionEnabled;
            _isVerticalAxisInteractionEnabled = config.IsVerticalAxisInteractionEnabled;
            _isFocusPointDeactivated = config.IsFocusPointDeactivated;
            _isEndoModusSliceRotationEnabled = config.IsEndoModusSliceRotationEnabled;
            _focusPointInteractionLineMaxLength = config.FocusPointInteractionLineMaxLength;
            _focusPointLineCenterOffset = config.FocusPointLineCenterOffset;
            _focusPointColor = System.Windows.Media.Color.FromArgb(255, 250, 128, 000);
            _focusPointHighlightedColor = System.Windows.Media.Colors.Cyan;
            // In LineList mode each Line2D is drawn as an independent segment, which matches the
            // start/end pairs produced below.
            this.LineRenderMode = LineRenderMode.LineList;

            _position = new Point3D();

            _focusPointLineThickness = config.LineThickness;

            // Rebuilds the pen from the base class's current color with the configured thickness;
            // the pen is replaced rather than changed in place.
            this.LinePen = new Evvovik.Quatato.Utilities.Pen(this.LinePen.Color, config.LineThickness);
        }


        public System.Windows.Media.Color FocusPointColor
        {
            get
            {
                return _focusPointColor;
            }
            set
            {
                _focusPointColor = value;
            }
        }

        public System.Windows.Media.Color FocusPointHighlightedColor
        {
            get
            {
                return _focusPointHighlightedColor;
            }
            set
            {
                _focusPointHighlightedColor = value;
            }
        }

        public Evvovik.Quatato.Utilities.ArgbColor VerticalAxisColor
        {
            get { return _verticalAxisColor; }
            set
            {
                _verticalAxisColor = value;
            }
        }

        public Evvovik.Quatato.Utilities.ArgbColor HorizontalAxisColor
        {
            get { return _horizontalAxisColor; }
            set
            {
                _horizontalAxisColor = value;
            }
        }

        public double FocusPointLineThickness
        {
            get
            {
                return _focusPointLineThickness;
            }
            set
            {
                _focusPointLineThickness = value;
                var pen = this.LinePen;
                var color = pen.Color;
                pen = this.LinePen;
                // Keeps the existing color and dash style and swaps only the width. The
                // constructor's pen is built without a dash style argument.
                this.LinePen = new Evvovik.Quatato.Utilities.Pen(color, pen.DashStyle, _focusPointLineThickness);
            }
        }

        /// <summary>
        /// Same value as Position, exposed under a second name.
        /// </summary>
        public Point3D ReferencePoint => Position;

        public SceneModelFocusPointVisibility Visibility
        {
            get
            {
                return _visibility;
            }
            set
            {
                _visibility = value;
            }
        }

        public bool IsHighlighted
        {
            get
            {
                return _isHighlighted;
            }
            set
            {
                _isHighlighted = value;
            }
        }

        /// <summary>
        /// True for both Small and Hidden. In Hidden, an axis with interaction enabled returns no
        /// segments before this is consulted, so only axes without interaction get the short edge
        /// ticks.
        /// </summary>
        private bool ShowSmallFocusPointIndication
        {
            get
            {
                if (Visibility == SceneModelFocusPointVisibility.Small)
                {
                    return true;
                }
                return Visibility == SceneModelFocusPointVisibility.Hidden;
            }
        }

        public Point3D Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
            }
        }


        /// <summary>
        /// Returns 0 segments when deactivated or when Visibility is None. Otherwise it returns the
        /// horizontal pair followed by the vertical pair, so 0, 2 or 4 lines in total.
        /// </summary>
        public override Line2D[] GetLines()
        {
            if (_isFocusPointDeactivated == true) return new Line2D[] { };
            if (Visibility == SceneModelFocusPointVisibility.None) return new Line2D[] { };
            var horizontalLines = GetHorizontalLines();
            var verticalLines = GetVerticalLines();
            return MergeLineArrays(horizontalLines, verticalLines);
        }

        /// <summary>
        /// Each segment runs from a start X at or near the screen edge to an end point near the
        /// centre. Example: width 500, offset 10, max length 40, centre (200,150). Normal view:
        /// (0,150)→(190,150) and (500,150)→(210,150), leaving a 20-unit gap around the centre.
        /// Small view: (0,150)→(10,150) and (500,150)→(490,150). With interaction enabled in normal
        /// view, the starts move in: (40,150)→(190,150) and (460,150)→(210,150).
        /// </summary>
        private Line2D[] GetHorizontalLines()
        {
            if (Visibility == SceneModelFocusPointVisibility.None) return new Line2D[] { };
            // In Hidden style an interactive horizontal axis is drawn with no segments.
            if (Visibility == SceneModelFocusPointVisibility.Hidden && _isHorizontalAxisInteractionEnabled) return new Line2D[] { };
            // The projection is done on every call, so moving Position or resizing the framebuffer
            // needs no extra bookkeeping here.
            var centerPoint = Scene.ProjectionToFramebuffer(Position);
            var smallFocusPointIndicationOffset = new Vector(_focusPointLineCenterOffset, 0.0);
            var leftHorizontalLineEndPointX = 0.0;
            //the end for both horizontal lines differs if the focus point is rendered small
            var leftHorizontalLineEndPoint = centerPoint - smallFocusPointIndicationOffset;
            var rightHorizontalLineEndPointX = Scene.RenderDevice.FramebufferDimension.X;
            var rightHorizontalLineEndPoint = centerPoint + smallFocusPointIndicationOffset;
            // In Small or Hidden view the end points move out to the edges, shrinking each segment
            // to a tick of length offset beside the screen border.
            if (ShowSmallFocusPointIndication)
            {
                leftHorizontalLineEndPoint = new Point(_focusPointLineCenterOffset, centerPoint.Y);
                rightHorizontalLineEndPoint = new Point(Scene.RenderDevice.FramebufferDimension.X - _focusPointLineCenterOffset, centerPoint.Y);
            }
            // Interaction moves only the start X inward by the max length; the end points chosen
            // above are untouched.
            if (_isHorizontalAxisInteractionEnabled)
            {
                leftHorizontalLineEndPointX = _focusPointInteractionLineMaxLength;
                // The int cast truncates, e.g. 500.7 − 40 = 460.7 becomes 460.
                rightHorizontalLineEndPointX = (int)(Scene.RenderDevice.FramebufferDimension.X -
                                               _focusPointInteractionLineMaxLength);
            }


            return new Line2D[]
            {
                new Line2D
                {
                    Start = new System.Windows.Point(leftHorizontalLineEndPointX, centerPoint.Y),
                    End = leftHorizontalLineEndPoint
                },
                new Line2D
                {
                    Start = new System.Windows.Point(rightHorizontalLineEndPointX, centerPoint.Y),
                    End = rightHorizontalLineEndPoint
                },
            };
        }

        /// <summary>
        /// Vertical counterpart of GetHorizontalLines, with X fixed at the projected centre and Y
        /// taking the role of X. The same example with height 300 and centre Y 150 gives normal
        /// segments (200,0)→(200,140) and (200,300)→(200,160).
        /// </summary>
        private Line2D[] GetVerticalLines()
        {
            if (Visibility == SceneModelFocusPointVisibility.None) return new Line2D[] { };
            // Mirrors the horizontal rule: in Hidden view an axis with vertical interaction
            // enabled contributes no segments.
            if (Visibility == SceneModelFocusPointVisibility.Hidden && _isVerticalAxisInteractionEnabled) return new Line2D[] { };
            var centerPoint = Scene.ProjectionToFramebuffer(Position);
            var smallFocusPointIndicationOffset = new Vector(0.0, _focusPointLineCenterOffset);
            var topVerticalLineEndPointY = 0.0;
            var topVerticalLineEndPoint = centerPoint - smallFocusPointIndicationOffset;
            var bottomVerticalLineEndPointY = Scene.RenderDevice.FramebufferDimension.Y;
            var bottomVerticalLineEndPoint = centerPoint + smallFocusPointIndicationOffset;
            if (ShowSmallFocusPointIndication)
            {
                topVerticalLineEndPoint = new System.Windows.Point(centerPoint.X, _focusPointLineCenterOffset);
                bottomVerticalLineEndPoint = new System.Windows.Point(centerPoint.X,
                    Scene.RenderDevice.FramebufferDimension.Y - _focusPointLineCenterOffset);
            }
            if (_isVerticalAxisInteractionEnabled)
            {
                topVerticalLineEndPointY = _focusPointInteractionLineMaxLength;
                // Truncated to a whole number like the horizontal start.
                bottomVerticalLineEndPointY = (int)(Scene.RenderDevice.FramebufferDimension.Y -
                                              _focusPointInteractionLineMaxLength);
            }


            return new Line2D[]
            {
                new Line2D
                {
                    Start = new System.Windows.Point(centerPoint.X, topVerticalLineEndPointY),
                    End = topVerticalLineEndPoint
                },
                new Line2D
                {
                    Start = new System.Windows.Point(centerPoint.X, bottomVerticalLineEndPointY),
                    End = bottomVerticalLineEndPoint
                }
            };
        }
        /// <summary>
        /// Returns the endo slice-rotation flag from the config, which decides whether callers
        /// should fetch the axes separately.
        /// </summary>
        public override bool RenderLinesSeparate()
        {
            if (_isEndoModusSliceRotationEnabled == false)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Hands out the current HorizontalAxisColor with the horizontal segments. These are the
        /// same segments GetLines would include, but without GetLines' deactivation check.
        /// </summary>
        public override Line2D[] GetHorizontalLine(out Evvovik.Quatato.Utilities.ArgbColor horizontalColor)
        {
            horizontalColor = HorizontalAxisColor;
            return GetHorizontalLines();
        }
        /// <summary>
        /// Vertical counterpart of GetHorizontalLine, paired with VerticalAxisColor.
        /// </summary>
        public override Line2D[] GetVerticalLine(out Evvovik.Quatato.Utilities.ArgbColor verticalColor)
        {
            verticalColor = VerticalAxisColor;
            return GetVerticalLines();
        }

        /// <summary>
        /// Concatenates horizontals then verticals into a new array; with two empty inputs it
        /// returns an empty array.
        /// </summary>
        private static Line2D[] MergeLineArrays(Line2D[] horizontalLines, Line2D[] verticalLines)
        {
            var result = new Line2D[horizontalLines.Length + verticalLines.Length];
            var index = 0;
            for (int i = 0; i < horizontalLines.Length; i++)
            {
                result[index] = horizontalLines[i];
                index++;
            }
            for (int i = 0; i < verticalLines.Length; i++)
            {
                // Writes at the horizontal count plus i; `index` is not advanced in this loop, so
                // the slots come from this offset instead.
                result[horizontalLines.Length + i] = verticalLines[i];
            }
            return result;
        }
    }
}
