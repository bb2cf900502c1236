/*
 * Draws a content presenter beside a shape made from the Data geometry: a left figure, an optional
 * matching right figure, and a background path behind each side. All of them are scaled to the
 * control's height while keeping the geometry's own width-to-height ratio. The template parts are
 * fetched in OnApplyTemplate. Changes to Data or the three flags, template application and size
 * changes all run OnDataChanged, which measures the ratio and passes it to ApplyShapeSize.
 * ApplyShapeSize sizes the parts, sets the presenter margin, publishes FigureWidth and sets the
 * control's own margins. MeasureOverride sizes the parts from the height constraint, then calls
 * ApplyShapeSize again.
 */
using VelnoLin;
using VelnoLin.Fundamentals.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// 为 开始菜单 的 阶段控制条 设计的 API 控件
    /// </summary>
    public class PhasebarShape : ContentControl
    {
        private Path _leftPart;

        private Path _rightPart;

        private Path _rightPartBackground;

        private Path _leftPartBackground;

        private ContentPresenter _presenter;

        /// <summary>
        /// Width divided by height of the Data geometry at its natural size; each part's width is
        /// height times this value.
        /// </summary>
        private double _ratio;

        /// <summary>
        /// 是否启用自动右侧负边距
        /// </summary>
        public bool AutoApplyRightNegativeMargin
        {
            set
            {
                SetValue(AutoApplyRightNegativeMarginProperty, value);
            }

            get
            {
                return (bool)GetValue(AutoApplyRightNegativeMarginProperty);
            }
        }

        /// <summary>
        /// 是否启用右侧图形
        /// </summary>
        public bool ShowRightShape {
            set {
                SetValue(ShowRightShapeProperty, value);
            }

            get {
                return (bool)GetValue(ShowRightShapeProperty);
            }
        }

        /// <summary>
        /// 是否启用自动边距
        /// </summary>
        public bool AutoApplyNegativeMargin {
            set
            {
                SetValue(AutoApplyNegativeMarginProperty, value);
            }

            get
            {
                return (bool)GetValue(AutoApplyNegativeMarginProperty);
            }
        }

        /// <summary>
        /// 图形宽度，为负边距运作
        /// </summary>
        public double FigureWidth {
            set {
                SetValue(FigureWidthProperty, value);
            }

            get {
                return (double)GetValue(FigureWidthProperty);
            }
        }

        /// <summary>
        /// 图形数据
        /// </summary>
        public Geometry Data
        {
            set
            {
                SetValue(DataProperty, value);
            }

            get
            {
                return (Geometry)GetValue(DataProperty);
            }
        }

        static PhasebarShape()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PhasebarShape), new FrameworkPropertyMetadata((typeof(PhasebarShape))));
        }

        public PhasebarShape() {
            _leftPart = new Path();

            _rightPart = new Path();

            _rightPartBackground = new Path();

            _leftPartBackground = new Path();

            _presenter = new ContentPresenter();

            // Until Data has been measured the ratio is 1, so the figures come out square.
            _ratio = 1f;

            // ActualHeight drives every width, so each resize has to re-run the sizing.
            SizeChanged += HandleSizechanged;
        }

        /// <summary>
        /// 数据
        /// </summary>
        public static readonly DependencyProperty DataProperty
            = DependencyProperty.Register("Data", typeof(Geometry), typeof(PhasebarShape), new PropertyMetadata(default(Geometry), HandleDataChanged));

        public static readonly DependencyProperty FigureWidthProperty
             = DependencyProperty.Register("FigureWidth", typeof(double), typeof(PhasebarShape), new PropertyMetadata(default(double)));

        public static readonly DependencyProperty AutoApplyNegativeMarginProperty
        = DependencyProperty.Register("AutoApplyNegativeMargin", typeof(bool), typeof(PhasebarShape), new PropertyMetadata(default(bool), HandleDataChanged));

        public static readonly DependencyProperty ShowRightShapeProperty
        = DependencyProperty.Register("ShowRightShape", typeof(bool), typeof(PhasebarShape), new PropertyMetadata(default(bool), HandleDataChanged));

        public static readonly DependencyProperty AutoApplyRightNegativeMarginProperty
        = DependencyProperty.Register("AutoApplyRightNegativeMargin", typeof(bool), typeof(PhasebarShape), new PropertyMetadata(default(bool), HandleDataChanged));

        /// <inheritdoc/>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A missing template part is replaced by a detached Path or presenter that is never
            // displayed, so the sizing code can set properties without null checks.
            _leftPart = GetTemplateChild("PART_LeftPart") as Path
                ?? new Path();

            _rightPart = GetTemplateChild("PART_RightPart") as Path
                ?? new Path();

            _rightPartBackground = GetTemplateChild("PART_RightPartBackground") as Path
                ?? new Path();

            _leftPartBackground = GetTemplateChild("PART_LeftPartBackground") as Path
                ?? new Path();

            _presenter = GetTemplateChild("PART_Presenter") as ContentPresenter
                ?? new ContentPresenter();
            // Runs after all parts are fetched so the new template elements receive the current
            // sizes and margins.
            OnDataChanged();
        }

        /// <summary>
        /// This callback is shared by Data and the three boolean flags. FigureWidth has no
        /// callback, so the write to it in ApplyShapeSize does not trigger another pass.
        /// </summary>
        private static void HandleDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not PhasebarShape panel)
            {
                return;
            }

            panel.OnDataChanged();
        }

        private void HandleSizechanged(object sender, SizeChangedEventArgs e) {
            if (_leftPart == null) {
                return;
            }

            OnDataChanged();
        }

        private void OnDataChanged()
        {
            if (Data == null)
            {
                return;
            }

            // A throwaway Path with Stretch.None reports the geometry's unstretched extent. For
            // example, a 40 by 20 geometry gives a ratio of 2.
            Path path = new Path();
            path.Data = Data;
            path.Stretch = Stretch.None;
            path.Measure(new Size(1000,1000));

            _ratio = path.DesiredSize.Width / path.DesiredSize.Height;

            ApplyShapeSize();

        }

        private void ApplyShapeSize() {
            if (Data == null)
            {
                return;
            }

            // Only the left figure receives Data here. Both backgrounds take the left figure's
            // size but keep whatever Data the template gave them.
            _leftPart.Data = Data;
            _leftPart.Height = ActualHeight;
            _leftPart.Width = ActualHeight * _ratio;

            _leftPartBackground.Height = ActualHeight;
            _leftPartBackground.Width = _leftPart.Width;

            _rightPartBackground.Height = ActualHeight;
            _rightPartBackground.Width = _leftPart.Width;

            // FigureWidth is written before the margins are computed because the margin steps
            // below, and those in MeasureOverride, read it back.
            FigureWidth = _leftPart.Width;
            double left = FigureWidth;

            // With a ratio of 2 and an ActualHeight of 32, the figure is 64 wide. The presenter is
            // then inset 64 − 4 = 60 on the left and 32 + 4 = 36 on the right, so it sits slightly
            // over the left figure.
            _presenter.Margin = new Thickness(left - ActualHeight / 8, 0, (left / 2) + ActualHeight / 8, 0);

            if (ShowRightShape)
            {
                _rightPart.Visibility = Visibility.Visible;
                _rightPart.Data = Data;
                _rightPart.Height = ActualHeight;
                _rightPart.Width = ActualHeight * _ratio;
            }
            else {
                // Collapsed removes the right figure from layout. Its Data and size are only
                // refreshed while it is shown.
                _rightPart.Visibility = Visibility.Collapsed;
            }

            double leftMargin = 0f;
            double rightMargin = 0f;
            // Each enabled flag pulls that edge of the control outward by half the figure width.
            // In the example above that is −32. A disabled flag resets its side to 0.
            if (AutoApplyNegativeMargin) {
                leftMargin = -FigureWidth / 2;
            }
            if (AutoApplyRightNegativeMargin)
            {
                rightMargin = -FigureWidth / 2;
            }

            this.Margin = new Thickness(leftMargin, 0, rightMargin, 0f);
        }

        /// <inheritdoc/>
        protected override Size MeasureOverride(Size constraint)
        {
            // Only a finite, positive height can size the parts. An unbounded height, such as
            // inside a vertical StackPanel, takes the else branch and zeroes them.
            if (constraint.Height > 0d && constraint.Height < double.PositiveInfinity)
            {
                _leftPart.Height = constraint.Height;
                _leftPart.Width = constraint.Height * _ratio;

                _leftPartBackground.Height = constraint.Height;
                _leftPartBackground.Width = _leftPart.Width;

                _rightPartBackground.Height = constraint.Height;
                _rightPartBackground.Width = _leftPart.Width;

                _presenter.Margin = new Thickness(_leftPart.Width - constraint.Height / 8, 0, (_leftPart.Width / 2) + constraint.Height / 8, 0);

                if (ShowRightShape)
                {
                    _rightPart.Visibility = Visibility.Visible;
                    _rightPart.Data = Data;
                    _rightPart.Height = constraint.Height;
                    _rightPart.Width = constraint.Height * _ratio;
                }
                else
                {
                    _rightPart.Visibility = Visibility.Collapsed;
                }

                double leftMargin = 0f;
                double rightMargin = 0f;

                if (AutoApplyNegativeMargin)
                {
                    // This reads the FigureWidth stored by the last ApplyShapeSize, not the width
                    // just derived from the constraint.
                    leftMargin = -FigureWidth / 2;
                }
                if (AutoApplyRightNegativeMargin)
                {
                    rightMargin = -FigureWidth / 2;
                }

                this.Margin = new Thickness(leftMargin, 0, rightMargin, 0f);
            }
            else
            {
                _leftPart.Height = 0d;
                _leftPart.Width = 0d;

                _rightPart.Height = 0d;
                _rightPart.Width = 0d;

                _presenter.Margin = new Thickness(0d);

                _leftPartBackground.Height = 0d;
                _leftPartBackground.Width = 0d;

                _rightPartBackground.Height = 0d;
                _rightPartBackground.Width = 0d;
            }


            // The base measure runs with the parts already sized. ApplyShapeSize then resizes them
            // from ActualHeight, which is still 0 before the first arrange, overriding the
            // constraint-based sizes whenever Data is set.
            var baseSize = base.MeasureOverride(constraint);
            ApplyShapeSize();
            return baseSize;
        }
    }
}
