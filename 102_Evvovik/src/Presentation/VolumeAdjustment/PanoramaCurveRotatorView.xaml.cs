/*
 * Turns a mouse drag around a centre point into a rotation value on the view model, and swaps the
 * rotate icon's fill while the pointer hovers. A left-button press stores the drag's starting
 * direction and the model's current rotation, then captures the mouse. Each captured move adds the
 * angle swept since the press to that stored rotation. Releasing the button ends the capture and
 * so the drag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Debugging;

namespace Evvovik.Presentation.VolumeAdjustment
{
    /// <summary>
    /// Interaktionslogik für PanoramaCurveRotatorView.xaml
    /// </summary>
    public partial class PanoramaCurveRotatorView : IView<PanoramaCurveEditorViewModel>
    {
        public static readonly DependencyProperty TargetControlWidthProperty;
        public static readonly DependencyProperty TargetControlHeightProperty;

        /// <summary>
        /// Hover brush looked up once in the constructor; it is null if the resource is missing or
        /// is not a Brush.
        /// </summary>
        private readonly Brush _overImg;
        private Point _lastMousePosition;
        private double _lastRotatValue;
        private Vector _toLastMousePosition;
        private double _halfWidth;
        private double _halfHeight;
        private Brush _defaultImg;

        public PanoramaCurveRotatorView()
        {
            InitializeComponent();

            _overImg = this.TryFindResource("UIControls_IconRestore_2Over") as Brush;

            if (!DesignTime.IsInDesignMode)
                this.RegisterForDebug(string.Empty, true);
        }

        public PanoramaCurveEditorViewModel ViewModel { get; set; }

        public double TargetControlWidth
        {
            get { return (double) GetValue(TargetControlWidthProperty); }
            set { SetValue(TargetControlWidthProperty, value); }
        }

        public double TargetControlHeight
        {
            get { return (double) GetValue(TargetControlHeightProperty); }
            set { SetValue(TargetControlHeightProperty, value); }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            _lastMousePosition = e.GetPosition(this);

            // The centre comes from the target size at each press, so later size changes apply on
            // the next drag.
            _halfWidth = TargetControlWidth / 2;
            _halfHeight = TargetControlHeight / 2;

            // Points from the press position toward the centre; only its direction is used.
            _toLastMousePosition = new Vector(_halfWidth - _lastMousePosition.X, _halfHeight - _lastMousePosition.Y);

            _toLastMousePosition.Normalize();

            // Baseline for the whole drag, so each move sets the rotation outright instead of
            // adding to it.
            _lastRotatValue = ViewModel.Rotation;

            // Capture keeps move events arriving outside the control, and OnMouseMove ignores any
            // move made without it.
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (!IsMouseCaptured)
                return;

            var mousePosition = e.GetPosition(this);
            var toCurrentMousePosition = new Vector(_halfWidth - mousePosition.X, _halfHeight - mousePosition.Y);

            toCurrentMousePosition.Normalize();

            // Signed angle in degrees between press and current directions, e.g. (1,0) to (0,1)
            // gives 90, so it stays within 180 either way of the baseline.
            var angle = Vector.AngleBetween(_toLastMousePosition, toCurrentMousePosition);

            ViewModel.Rotation = angle + _lastRotatValue;

            ViewModel.IsModified = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            ReleaseMouseCapture();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            PART_RotImg.Fill = _overImg;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            PART_RotImg.Fill = _defaultImg;
        }

        private void PanoramaCurveRotatorView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Keeps the fill set in XAML so OnMouseLeave can put it back.
            _defaultImg = PART_RotImg.Fill;
        }
    }
}
