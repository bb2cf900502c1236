/*
 * A WPF control that wraps a slider, exposes its width, value, colour and two callbacks as
 * dependency properties, and keeps a value label beside the slider's thumb. Layout passes copy the
 * root's rendered width into SliderWidth. A mouse press reports the control's screen position to
 * OnClickAction. Value changes made through the focused slider call OnSlideAction, and every value
 * change or height change moves the label.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Evvovik.TransferFunctionEditor.Views
{
    /// <summary>
    /// Interaction logic for RegionSlider.xaml
    /// </summary>
    public partial class RegionSlider
    {
        public static readonly DependencyProperty SliderWidthProperty =
            DependencyProperty.Register("SliderWidth", typeof(double), typeof(RegionSlider),
                                        new PropertyMetadata(100.0));

        public static readonly DependencyProperty GridSplitterWidthDeltaProperty =
            DependencyProperty.Register("GridSplitterWidthDelta", typeof(double), typeof(RegionSlider),
                                        new PropertyMetadata(0.0));

        public static readonly DependencyProperty OnClickActionProperty =
            DependencyProperty.Register("OnClickAction", typeof(Action<Point, double>), typeof(RegionSlider));

        public static readonly DependencyProperty OnSlideActionProperty =
            DependencyProperty.Register("OnSlideAction", typeof(Action), typeof(RegionSlider));

        public static readonly DependencyProperty SliderValueProperty =
            DependencyProperty.Register("SliderValue", typeof(double), typeof(RegionSlider),
                                        new PropertyMetadata(0.0));

        public static readonly DependencyProperty SliderColorProperty =
            DependencyProperty.Register("SliderColor", typeof(Color), typeof(RegionSlider),
                                        new PropertyMetadata(Color.FromArgb(0, 0, 0, 0)));

        public RegionSlider()
        {
            // This sets a local value equal to the metadata default of 100, which stays in place
            // until the first layout pass replaces it with the measured width.
            SliderWidth = 100;
            InitializeComponent();
        }

        public double SliderWidth
        {
            get { return (double)GetValue(SliderWidthProperty); }
            set { SetValue(SliderWidthProperty, value); }
        }

        public double GridSplitterWidthDelta
        {
            get { return (double)GetValue(GridSplitterWidthDeltaProperty); }
            set { SetValue(GridSplitterWidthDeltaProperty, value); }
        }

        public Action<Point, double> OnClickAction
        {
            get { return ((Action<Point, double>)GetValue(OnClickActionProperty)); }
            set { SetValue(OnClickActionProperty, value); }
        }

        public Action OnSlideAction
        {
            get { return ((Action)GetValue(OnSlideActionProperty)); }
            set { SetValue(OnSlideActionProperty, value); }
        }

        public double SliderValue
        {
            get { return (double)GetValue(SliderValueProperty); }
            set { SetValue(SliderValueProperty, value); }
        }

        public Color SliderColor
        {
            get { return (Color)GetValue(SliderColorProperty); }
            set { SetValue(SliderColorProperty, value); }
        }

        private void _layoutRoot_OnLayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated fires after each layout pass, so SliderWidth follows the root
            // element's current rendered width.
            SliderWidth = _layoutRoot.ActualWidth;
        }

        private void _slider_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // PointToScreen gives device pixels, and dividing by the main window's device scale
            // turns them into device-independent units. For example, with a scale of 1.5, a screen
            // X of 300 becomes 200.
            var pointToScreen      = PointToScreen(new Point(0, 0));
            var presentationSource = PresentationSource.FromVisual(Application.Current.MainWindow);
            var dpi                = presentationSource.CompositionTarget.TransformToDevice;
            var x = pointToScreen.X / dpi.M11;
            var y = pointToScreen.Y / dpi.M22;
            var topLeft = new Point(x, y);

            if (OnClickAction != null)
            {
                // The callback gets the control's top-left corner and its full rendered height.
                OnClickAction(topLeft, ActualHeight);
            }
        }

        private void _slider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The callback runs only when the change comes from the slider while it has focus.
            // Changes made in code while the slider lacks focus skip it, but they still move the
            // label.
            if (_slider.IsFocused &&
                e.Source == _slider)
            {
                if (OnSlideAction != null)
                {
                    OnSlideAction();
                }
            }
            
            SetValueDisplay();
        }

        private void SetValueDisplay()
        {
            // Set the position of the display label relative to the slider thumb.
            var sliderThumbPosition = _slider.ActualHeight / _slider.Maximum * _slider.Value; 

            // The thumb offset above is Value scaled by ActualHeight/Maximum. With a height of
            // 200, a Maximum of 1 and a Value of 0.25, the thumb sits at 50. If that is less than
            // the label's height plus its vertical margins, the label rises by the thumb offset
            // alone.
            if (sliderThumbPosition < _opacityLabel.DesiredSize.Height + _opacityLabel.Margin.Top + _opacityLabel.Margin.Bottom)
            {
                _opacityLabelTranslateTransform.Y = -sliderThumbPosition;
                return;
            }

            // Otherwise the label is lowered by its height plus its top margin. With a label
            // height of 20 and margins of 2, a thumb at 50 gives Y = -28, while a thumb at 10
            // gives -10.
            _opacityLabelTranslateTransform.Y = -sliderThumbPosition + _opacityLabel.DesiredSize.Height + _opacityLabel.Margin.Top;
        }

        private void RegionSlider_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only height matters because the label offset is computed from the slider's height.
            // The small tolerance ignores changes that come only from rounding.
            if (Math.Abs(e.PreviousSize.Height - e.NewSize.Height) > 0.0001)
            {
                SetValueDisplay();
            }
        }
    }
}
