/*
 * Draws a slider as a row of separate bars. An opacity mask cuts the template's background border
 * into evenly spaced opaque bars, a gradient brush colors those bars in three bands, and a thumb
 * element is moved over the bar nearest to Value. The bar count is the scaled range divided by
 * TickFrequency, plus one, where scaling means multiplying by ValueScaling. The mask, the colored
 * brush and the thumb all use fractions of the border's width, and the thumb reads its start
 * position back from the mask's gradient stops, so the mask must be rebuilt before the thumb is
 * placed. Overrides and property callbacks rebuild whichever of the three a changed property
 * affects, and they refresh ScaledMinimum and ScaledMaximum.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// Slider subclass whose template supplies a Border to carry the bars and an element used as
    /// the value marker; either part may be absent from the template.
    /// </summary>
    [TemplatePart(Name = "PART_Background", Type = typeof(Border))]
    [TemplatePart(Name = "PART_Thumb", Type = typeof(FrameworkElement))]
    public class ExposureMeterControl : Slider
    {
        /// <summary>
        /// Width of one bar as a fraction of the whole width. Both brush builders write it with the
        /// same value, and ArrangeThumb reads it to size the thumb.
        /// </summary>
        private double _barWidth;
        private Border _background;

        private FrameworkElement _thumb;
        public static readonly DependencyProperty ValueScalingProperty;
        public static readonly DependencyPropertyKey ScaledMinimumPropertyKey;
        public static readonly DependencyProperty ScaledMinimumProperty;
        public static readonly DependencyPropertyKey ScaledMaximumPropertyKey;
        public static readonly DependencyProperty ScaledMaximumProperty;
        public static readonly DependencyProperty MinimumColorProperty;
        public static readonly DependencyProperty MaximumColorProperty;
        public static readonly DependencyProperty OptimumColorProperty;
        public static readonly DependencyProperty HighlightBrushProperty;
        public static readonly DependencyProperty OptimumProperty;
        public static readonly DependencyProperty OptimumLowProperty;
        public static readonly DependencyProperty OptimumHighProperty;
        public static readonly DependencyProperty ElementSpacingRatioProperty;
        public static readonly DependencyProperty MinIndicatorHeightProperty;

        /// <summary>
        /// Gets or sets the height of the thumb on the exposure meter.
        /// </summary>
        public double MinIndicatorHeight { get => (double)GetValue(MinIndicatorHeightProperty); set => SetValue(MinIndicatorHeightProperty, value); }


        /// <summary>
        /// Gets or sets the scaling factor applied to the minimum and maximum property.
        /// </summary>
        public double ValueScaling { get => (double)GetValue(ValueScalingProperty); set => SetValue(ValueScalingProperty, value); }


        /// <summary>
        /// Gets the scaled minimum value.
        /// </summary>
        public double ScaledMinimum { get => (double)GetValue(ScaledMinimumProperty); protected set => SetValue(ScaledMinimumPropertyKey, value); }


        /// <summary>
        /// Gets the scaled maximum value.
        /// </summary>
        public double ScaledMaximum { get => (double)GetValue(ScaledMaximumProperty); protected set => SetValue(ScaledMaximumPropertyKey, value); }


        /// <summary>
        /// Gets or sets the minimum exposure color.
        /// </summary>
        public Color MinimumColor { get => (Color)GetValue(MinimumColorProperty); set => SetValue(MinimumColorProperty, value); }


        /// <summary>
        /// Gets or sets the maximum exposure color.
        /// </summary>
        public Color MaximumColor { get => (Color)GetValue(MaximumColorProperty); set => SetValue(MaximumColorProperty, value); }


        /// <summary>
        /// Gets or sets the optimum exposure color.
        /// </summary>
        public Color OptimumColor { get => (Color)GetValue(OptimumColorProperty); set => SetValue(OptimumColorProperty, value); }

        /// <summary>
        /// Gets or sets the color of the boxes on the exposure meter.
        /// </summary>
        public Brush HighlightBrush { get => (Brush)GetValue(HighlightBrushProperty); set => SetValue(HighlightBrushProperty, value); }


        /// <summary>
        /// Gets or sets the optimum value.
        /// </summary>
        public double Optimum { get => (double)GetValue(OptimumProperty); set => SetValue(OptimumProperty, value); }


        /// <summary>
        /// Gets or sets the lower bound for the optimum property.
        /// </summary>
        public double OptimumLow { get => (double)GetValue(OptimumLowProperty); set => SetValue(OptimumLowProperty, value); }


        /// <summary>
        /// Gets or sets the upper bound for the optimum property.
        /// </summary>
        public double OptimumHigh { get => (double)GetValue(OptimumHighProperty); set => SetValue(OptimumHighProperty, value); }


        /// <summary>
        /// Gets or sets the ratio for the space between bars.
        /// </summary>
        public double ElementSpacingRatio { get => (double)GetValue(ElementSpacingRatioProperty); set => SetValue(ElementSpacingRatioProperty, value); }


        /// <summary>
        /// Gets the amount of visible bars on the exposure meter.
        /// </summary>
        private int BarCount => (int)((ScaleValue(Maximum) - ScaleValue(Minimum)) / TickFrequency + 1);

        static ExposureMeterControl()
        {
            // Makes the control look up a default style keyed on its own type instead of the
            // Slider style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExposureMeterControl), new FrameworkPropertyMetadata(typeof(ExposureMeterControl)));

            MinIndicatorHeightProperty = DependencyProperty.Register("MinIndicatorHeight", typeof(double), typeof(ExposureMeterControl), new PropertyMetadata(0.0));
            // ValueScaling defaults to 0, so until it is set every scaled value is 0 and, with a
            // nonzero TickFrequency, the meter shows a single bar.
            ValueScalingProperty = DependencyProperty.Register("ValueScaling", typeof(double), typeof(ExposureMeterControl), new PropertyMetadata(0.0, OnValueScalingChanged));
            ScaledMinimumPropertyKey = DependencyProperty.RegisterReadOnly("ScaledMinimum", typeof(double), typeof(ExposureMeterControl), new PropertyMetadata(0.0));
            ScaledMinimumProperty = ScaledMinimumPropertyKey.DependencyProperty;
            ScaledMaximumPropertyKey = DependencyProperty.RegisterReadOnly("ScaledMaximum", typeof(double), typeof(ExposureMeterControl), new PropertyMetadata(0.0));
            ScaledMaximumProperty = ScaledMaximumPropertyKey.DependencyProperty;
            MinimumColorProperty = DependencyProperty.Register("MinimumColor", typeof(Color), typeof(ExposureMeterControl), new PropertyMetadata(default(Color)));
            MaximumColorProperty = DependencyProperty.Register("MaximumColor", typeof(Color), typeof(ExposureMeterControl), new PropertyMetadata(default(Color)));
            OptimumColorProperty = DependencyProperty.Register("OptimumColor", typeof(Color), typeof(ExposureMeterControl), new PropertyMetadata(default(Color)));
            HighlightBrushProperty = DependencyProperty.Register("HighlightBrush", typeof(Brush), typeof(ExposureMeterControl), new PropertyMetadata(null));
            // Optimum, OptimumLow and OptimumHigh share one callback that recolors the bars; only
            // OptimumLow and OptimumHigh enter the color calculation.
            OptimumProperty = DependencyProperty.Register("Optimum", typeof(double), typeof(ExposureMeterControl), new PropertyMetadata(0.0, OnOptimumChanged));
            OptimumLowProperty = DependencyProperty.Register("OptimumLow", typeof(double), typeof(ExposureMeterControl), new PropertyMetadata(0.0, OnOptimumChanged));
            OptimumHighProperty = DependencyProperty.Register("OptimumHigh", typeof(double), typeof(ExposureMeterControl), new PropertyMetadata(0.0, OnOptimumChanged));
            // Fraction of the total width left for the gaps between bars; 0.2 leaves 80 percent of
            // the width for the bars themselves.
            ElementSpacingRatioProperty = DependencyProperty.Register("ElementSpacingRatio", typeof(double), typeof(ExposureMeterControl), new PropertyMetadata(0.2));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A missing template part is replaced by a detached element so later code can still
            // write to it; such an element is never shown.
            _background = GetTemplateChild("PART_Background") as Border ?? new Border();
            _thumb = GetTemplateChild("PART_Thumb") as FrameworkElement ?? new FrameworkElement();

            // The mask is built first because ArrangeThumb reads bar positions from the mask's
            // stops.
            SetBackgroundMask();
            SetBackgroundBrush();
            ArrangeThumb();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The thumb's position and width are pixels derived from the border's ActualWidth, so
            // they are recomputed whenever the size changes.
            ArrangeThumb();
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            ArrangeThumb();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // These three properties change the bar count, so bar geometry, colors and thumb
            // placement are all rebuilt.
            if (e.Property == MinimumProperty || e.Property == MaximumProperty || e.Property == TickFrequencyProperty)
            {
                SetBackgroundMask();
                SetBackgroundBrush();
                ArrangeThumb();

                // Read-only mirrors of the scaled bounds, kept in step here and in both static
                // callbacks.
                ScaledMinimum = ScaleValue(Minimum);
                ScaledMaximum = ScaleValue(Maximum);
            }
        }

        private static void OnOptimumChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(sender is ExposureMeterControl meterControl))
                return;

            // Optimum bounds only change which color each bar gets, not the bar layout, so the
            // mask and the thumb are left as they are.
            meterControl.SetBackgroundBrush();

            meterControl.ScaledMinimum = meterControl.ScaleValue(meterControl.Minimum);
            meterControl.ScaledMaximum = meterControl.ScaleValue(meterControl.Maximum);
        }

        private static void OnValueScalingChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(sender is ExposureMeterControl meterControl))
                return;

            // Scaling changes the scaled range and so the bar count; the mask is rebuilt before
            // the thumb is placed on it.
            meterControl.SetBackgroundMask();

            meterControl.ArrangeThumb();

            meterControl.ScaledMinimum = meterControl.ScaleValue(meterControl.Minimum);
            meterControl.ScaledMaximum = meterControl.ScaleValue(meterControl.Maximum);
        }


        private void SetBackgroundBrush()
        {
            // Null only before OnApplyTemplate has run; afterwards the field holds the template
            // part or a detached Border.
            if (_background != null)
                _background.Background = CreateBackgroundBrush();
        }

        private void SetBackgroundMask()
        {
            if (_background != null)
                _background.OpacityMask = CreateOpacityMaskBrush();
        }

        private LinearGradientBrush CreateBackgroundBrush()
        {
            // Converts the optimum bounds to bar indexes, capped at the last bar. Example: Minimum
            // 0, Maximum 10, ValueScaling 1 and TickFrequency 1 give 11 bars; OptimumLow 3 gives
            // round(3 * 11 / 10) = 3 and OptimumHigh 7 gives round(7.7) = 8.
            var lowerIndex = (int)Math.Min(Math.Round((NormalizeValue(OptimumLow) * BarCount) / NormalizeValue(Maximum)), BarCount - 1);
            var upperIndex = (int)Math.Min(Math.Round((NormalizeValue(OptimumHigh) * BarCount) / NormalizeValue(Maximum)), BarCount - 1);

            var brush = new LinearGradientBrush();
            brush.StartPoint = new Point(0, 0);
            brush.StartPoint = new Point(0, 1);

            // The bars share 1 - ElementSpacingRatio of the width equally, and the BarCount - 1
            // gaps share the rest. Example: ratio 0.2 and 5 bars give a bar width of 0.16 and a
            // gap of 0.05, and 5 * 0.16 + 4 * 0.05 = 1.
            _barWidth = 1 - 1 * ElementSpacingRatio;

            double offset = 1 - _barWidth;

            // With zero bars the width falls back to the whole width instead of dividing by zero.
            if (BarCount == 0)
            {
                _barWidth = 1;
            }
            else
            {
                _barWidth /= BarCount;
            }

            // A single bar has no gaps, so the gap width is set to 0 to avoid dividing by zero.
            if (BarCount - 1 == 0)
            {
                offset = 0;
            }
            else
            {
                offset /= BarCount - 1;
            }

            var stopOffset = 0.0;

            for (int i = 0; i < BarCount; i++)
            {
                Color color;

                // Bars below lowerIndex get MinimumColor, bars from lowerIndex up to but not
                // including upperIndex get OptimumColor, and the rest get MaximumColor. With the
                // example above that is bars 0-2, 3-7 and 8-10.
                if (i < lowerIndex)
                    color = MinimumColor;
                else if (i < upperIndex)
                    color = OptimumColor;
                else
                    color = MaximumColor;

                // Two stops of the same color at both ends of a bar give it a solid fill with hard
                // edges.
                brush.GradientStops.Add(new GradientStop(color, stopOffset));
                stopOffset += _barWidth;
                brush.GradientStops.Add(new GradientStop(color, stopOffset));

                // No gap follows the last bar, so with several bars the final stop lands on the
                // right edge.
                if (i == BarCount - 1)
                    break;

                // Transparent stops span the gap. The mask hides this region anyway, but four
                // stops per bar keep the stop positions matching the mask's.
                brush.GradientStops.Add(new GradientStop(Colors.Transparent, stopOffset));
                stopOffset += offset;
                brush.GradientStops.Add(new GradientStop(Colors.Transparent, stopOffset));
            }

            return brush;
        }

        /// <summary>
        /// Returns where a value lies between Minimum and Maximum as a fraction, 0 at Minimum and 1
        /// at Maximum. ValueScaling cancels out, except that 0 is returned when the scaled distance
        /// from Minimum to Maximum is zero.
        /// </summary>
        private double GetOptimumOffset(double value)
        {
            var maxValue = NormalizeValue(Maximum);

            if (maxValue == 0)
                return 0;

            return NormalizeValue(value) / maxValue;
        }

        /// <summary>
        /// Distance of a value from Minimum, with both scaled.
        /// </summary>
        private double NormalizeValue(double value)
            => ScaleValue(value) - ScaleValue(Minimum);

        private double ScaleValue(double value)
            => value * ValueScaling;

        /// <summary>
        /// Builds the same bar and gap layout as CreateBackgroundBrush, but with opaque black bars
        /// and transparent gaps, so only the bar areas of the border's background are drawn. Each
        /// bar except the last adds four stops; GetItemStartOffset relies on this to find a bar's
        /// left edge at stop index * 4.
        /// </summary>
        private LinearGradientBrush CreateOpacityMaskBrush()
        {
            var brush = new LinearGradientBrush();
            brush.StartPoint = new Point(0, 0);
            brush.StartPoint = new Point(0, 1);

            _barWidth = 1 - 1 * ElementSpacingRatio;

            double offset = 1 - _barWidth;

            if (BarCount == 0)
            {
                _barWidth = 1;
            }
            else
            {
                _barWidth /= BarCount;
            }

            if (BarCount - 1 == 0)
            {
                offset = 0;
            }
            else
            {
                offset /= BarCount - 1;
            }

            var stopOffset = 0.0;

            for (int i = 0; i < BarCount; i++)
            {
                brush.GradientStops.Add(new GradientStop(Colors.Black, stopOffset));
                stopOffset += _barWidth;
                brush.GradientStops.Add(new GradientStop(Colors.Black, stopOffset));

                if (i == BarCount - 1)
                    break;

                brush.GradientStops.Add(new GradientStop(Colors.Transparent, stopOffset));
                stopOffset += offset;
                brush.GradientStops.Add(new GradientStop(Colors.Transparent, stopOffset));
            }

            return brush;
        }

        private void ArrangeThumb()
        {
            // _thumb and _background are assigned together in OnApplyTemplate, so once _thumb is
            // set _background is too; before the template is applied this returns early.
            if (_thumb == null)
                return;

            // Maps Value to the nearest bar index, capped at the last bar. Example: 11 bars,
            // Minimum 0, Maximum 10, scaling 1 and Value 5 give round(10 * 5 / 10) = 5.
            var index = (int)Math.Min(Math.Round(((BarCount - 1) * NormalizeValue(Value)) / NormalizeValue(Maximum)), BarCount - 1);

            // An existing TranslateTransform on the thumb is reused; any other kind of transform
            // is replaced by a new one.
            var transform = _thumb.RenderTransform as TranslateTransform;

            if (transform == null)
                transform = new TranslateTransform();

            // With ratio 0.2 and 11 bars, the bar width is 0.8 / 11 ≈ 0.0727 and the gap is 0.02,
            // so bar 5 starts at 5 * 0.0927 ≈ 0.464 of the width.
            transform.X = _background.ActualWidth * GetItemStartOffset(index);
            _thumb.Width = _background.ActualWidth * _barWidth;
            // Left alignment makes the translation measure from the border's left edge.
            _thumb.HorizontalAlignment = HorizontalAlignment.Left;
            _thumb.RenderTransform = transform;
        }

        private double GetItemStartOffset(int index)
        {
            if (_background == null)
                return 0;

            // Without a gradient mask there are no bar positions to read, so the offset falls back
            // to 0.
            var brush = _background.OpacityMask as LinearGradientBrush;

            if (brush == null)
                return 0;

            GradientStop gradientStop;

            try
            {
                // Bar i begins at stop i * 4 because every earlier bar contributed two bar stops
                // and two gap stops. An index outside the collection is caught and yields offset
                // 0.
                gradientStop = brush.GradientStops.ElementAt(index * 4);
            }
            catch (ArgumentOutOfRangeException)
            {
                gradientStop = null;
            }

            if (gradientStop == null)
                return 0;

            return gradientStop.Offset;
        }
    }
}
