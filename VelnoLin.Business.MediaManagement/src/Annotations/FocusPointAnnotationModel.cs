using System.Windows.Media;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// The position guide showing a frame's focus point (the cross of the other views' planes).
    /// The flags and lengths configure how the crosshair is drawn and dragged.
    /// </summary>
    public class FocusPointAnnotationModel : AnnotationModelBase, VelnoLin.Business.MediaManagement.Contracts.Annotations.IFocusPointAnnotationModel
    {
        private double _focusPointLineThickness = 1.0;
        private double _focusPointInteractorLineThickness = 2.0;
        private FocusPointAppearance _appearance;

        public FocusPointAnnotationModel()
        {
        }

        /// <param name="isHorizontalAxisInteractionEnabled">Whether the horizontal line can be dragged.</param>
        /// <param name="isVerticalAxisInteractionEnabled">Whether the vertical line can be dragged.</param>
        /// <param name="isFocusPointDeactivated">Whether the crosshair is shown without interaction.</param>
        /// <param name="focusPointLineThickness">Thickness of the drawn lines.</param>
        /// <param name="focusPointInteractorLineThickness">Thickness of the lines while hovered or dragged.</param>
        /// <param name="focusPointLineCenterOffset">Gap around the focus point left free by the lines.</param>
        /// <param name="focusPointInteractionLineMaxLength">Length of the line parts that can be grabbed.</param>
        /// <param name="isEndoModusSliceRotationEnabled">Whether dragging the lines rotates the slices (Endo).</param>
        public FocusPointAnnotationModel(bool isHorizontalAxisInteractionEnabled, bool isVerticalAxisInteractionEnabled, bool isFocusPointDeactivated,
            double focusPointLineThickness, double focusPointInteractorLineThickness, double focusPointLineCenterOffset, double focusPointInteractionLineMaxLength,
            bool isEndoModusSliceRotationEnabled = false)
        {
            IsHorizontalAxisInteractionEnabled = isHorizontalAxisInteractionEnabled;
            IsVerticalAxisInteractionEnabled = isVerticalAxisInteractionEnabled;
            IsFocusPointDeactivated = isFocusPointDeactivated;
            _focusPointLineThickness = focusPointLineThickness;
            _focusPointInteractorLineThickness = focusPointInteractorLineThickness;
            FocusPointLineCenterOffset = focusPointLineCenterOffset;
            FocusPointInteractionLineMaxLength = focusPointInteractionLineMaxLength;
            IsEndoModusSliceRotationEnabled = isEndoModusSliceRotationEnabled;
        }

        /// <summary>
        /// A crosshair whose two lines are drawn in the colours of the planes they show (Endo).
        /// </summary>
        public FocusPointAnnotationModel(bool isHorizontalAxisInteractionEnabled, bool isVerticalAxisInteractionEnabled, bool isFocusPointDeactivated,
            bool isEndoModusSliceRotationEnabled, Color horizontalAxisColor, Color verticalAxisColor,
            double focusPointLineThickness, double focusPointInteractorLineThickness)
        {
            IsHorizontalAxisInteractionEnabled = isHorizontalAxisInteractionEnabled;
            IsVerticalAxisInteractionEnabled = isVerticalAxisInteractionEnabled;
            IsFocusPointDeactivated = isFocusPointDeactivated;
            IsEndoModusSliceRotationEnabled = isEndoModusSliceRotationEnabled;
            HorizontalAxisColor = horizontalAxisColor;
            VerticalAxisColor = verticalAxisColor;
            _focusPointLineThickness = focusPointLineThickness;
            _focusPointInteractorLineThickness = focusPointInteractorLineThickness;
        }

        public bool IsHorizontalAxisInteractionEnabled { get; }

        public bool IsVerticalAxisInteractionEnabled { get; }

        public bool IsFocusPointDeactivated { get; }

        public bool IsEndoModusSliceRotationEnabled { get; }

        public double FocusPointLineCenterOffset { get; }

        public double FocusPointInteractionLineMaxLength { get; }

        /// <summary>
        /// Null when the lines use the default colours.
        /// </summary>
        public Color? HorizontalAxisColor { get; }

        public Color? VerticalAxisColor { get; }

        public double FocusPointLineThickness
        {
            get { return _focusPointLineThickness; }
            set { CompareSetRaiseProperty(ref _focusPointLineThickness, value); }
        }

        public double FocusPointInteractorLineThickness
        {
            get { return _focusPointInteractorLineThickness; }
            set { CompareSetRaiseProperty(ref _focusPointInteractorLineThickness, value); }
        }

        public FocusPointAppearance Appearance
        {
            get { return _appearance; }
            set { CompareSetRaiseProperty(ref _appearance, value); }
        }
    }
}
