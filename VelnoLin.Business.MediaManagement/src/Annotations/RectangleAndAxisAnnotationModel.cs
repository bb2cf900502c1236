using System;
using System.Windows.Media;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// The outline of another frame's slice together with that slice's axis, each in its own
    /// colour (the Endo layout's 3D view).
    /// </summary>
    public class RectangleAndAxisAnnotationModel : RectangleAnnotationModel
    {
        private double _axisThickness = 1.0;

        public RectangleAndAxisAnnotationModel(Guid mediaFrameSliceGuid, OrientedRectangle slice, RectangleAnnotationAppearance appearance,
            Color axisColor, Color rectangleColor, Color rectangleHighlightedColor)
            : base(mediaFrameSliceGuid, slice, appearance)
        {
            AxisColor = axisColor;
            RectangleColor = rectangleColor;
            RectangleHighlightedColor = rectangleHighlightedColor;
        }

        public Color AxisColor { get; }

        public Color RectangleColor { get; }

        public Color RectangleHighlightedColor { get; }

        public double AxisThickness
        {
            get { return _axisThickness; }
            set { CompareSetRaiseProperty(ref _axisThickness, value); }
        }
    }
}
