using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using VelnoLin.Fundamentals.UI.Controls.AutomationPeer;

namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// A horizontal toggle switch control that allows the user to toggle between two states.
    /// </summary>
    [TemplatePart(Name = "PART_TranslateTransform", Type = typeof(TranslateTransform))]
    [TemplatePart(Name = "PART_Thumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_TogglePanel", Type = typeof(Control))]
    public class HorizontalToggleSwitch : Control
    {
        private FrameworkElement _togglePanel;
        private Thumb            _thumb;
        private bool             _movementWasBigEnough;
        private TranslateTransform _transform;
        private Storyboard        _storyBoard;

        /// <summary>
        /// Identifies the CheckedContent dependency property.
        /// </summary>
        public static readonly DependencyProperty CheckedContentProperty;

        /// <summary>
        /// Identifies the UncheckedContent dependency property.
        /// </summary>
        public static readonly DependencyProperty UncheckedContentProperty;

        /// <summary>
        /// Identifies the ContentTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentTemplateProperty;

        /// <summary>
        /// Identifies the IsChecked dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty;

        /// <summary>
        /// Represents the method that handles a change of the checked state.
        /// </summary>
        public delegate void CheckedChanged();

        /// <summary>
        /// Occurs when the IsChecked property changes.
        /// </summary>
        public event CheckedChanged IsCheckedChanged;

        /// <summary>
        /// Registers the dependency properties and the default style key.
        /// </summary>
        static HorizontalToggleSwitch()
        {
            CheckedContentProperty = DependencyProperty.Register("CheckedContent", typeof(object), typeof(HorizontalToggleSwitch), new PropertyMetadata(null));
            UncheckedContentProperty = DependencyProperty.Register("UncheckedContent", typeof(object), typeof(HorizontalToggleSwitch), new PropertyMetadata(null));
            ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(HorizontalToggleSwitch), new PropertyMetadata(null));
            IsCheckedProperty       = DependencyProperty.Register("IsChecked", typeof(bool), typeof(HorizontalToggleSwitch), new PropertyMetadata(false, HandleIsCheckeckedChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(HorizontalToggleSwitch), new FrameworkPropertyMetadata(typeof(HorizontalToggleSwitch)));
        }

        /// <summary>
        /// Initializes a new instance of the HorizontalToggleSwitch class.
        /// </summary>
        public HorizontalToggleSwitch()
        {
            // Gives the drag and animation code a transform before any template is applied.
            _transform = new TranslateTransform();
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether the toggle switch is checked.
        /// </summary>
        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        /// <summary>
        /// Gets or sets the data template used for the toggle switch.
        /// </summary>
        public DataTemplate ContentTemplate
        {
            get => (DataTemplate)GetValue(ContentTemplateProperty);
            set => SetValue(ContentTemplateProperty, value);
        }

        /// <summary>
        /// Gets or sets the content to display when the toggle switch is unchecked.
        /// </summary>
        public object UncheckedContent
        {
            get => GetValue(UncheckedContentProperty);
            set => SetValue(UncheckedContentProperty, value);
        }

        /// <summary>
        /// Gets or sets the content to display when the toggle switch is checked.
        /// </summary>
        public object CheckedContent
        {
            get => GetValue(CheckedContentProperty);
            set => SetValue(CheckedContentProperty, value);
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // GetPart must come before adding event handler
            _togglePanel = GetTemplateChild("PART_TogglePanel") as FrameworkElement ?? new FrameworkElement();

            // A new template brings a new thumb, so the handler comes off the old one first;
            // otherwise a stale thumb would keep moving the transform.
            if (_thumb != null)
                WeakEventManager<Thumb, DragDeltaEventArgs>.RemoveHandler(_thumb, "DragDelta", HandleThumbDragged);

            // The fallback Thumb keeps _thumb non-null, so the removal above and this AddHandler
            // never receive null.
            _thumb = GetTemplateChild("PART_Thumb") as Thumb ?? new Thumb();
            WeakEventManager<Thumb, DragDeltaEventArgs>.AddHandler(_thumb, "DragDelta", HandleThumbDragged);

            _transform = GetTemplateChild("PART_TranslateTransform") as TranslateTransform ?? new TranslateTransform();

            // The template may arrive after IsChecked was set, so the knob jumps into place
            // without animating.
            UpdateState(false);
        }

        /// <summary>
        /// Handles the render size changed event.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateState(false);
        }

        /// <summary>
        /// Creates an automation peer for the toggle switch.
        /// </summary>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new HorizontalToggleSwitchAutomationPeer(this);
        }

        /// <summary>
        /// Handles the preview mouse left button down event.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs args)
        {
            // Each press starts as a click; only HandleThumbDragged can turn it into a drag.
            _movementWasBigEnough = false;
            base.OnPreviewMouseLeftButtonDown(args);
        }
        
        /// <summary>
        /// Handles the preview mouse up event.
        /// </summary>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseUp(args);

            // A press without real movement is a plain click and always flips the state.
            if(!_movementWasBigEnough)
            {
                SetCurrentValue(IsCheckedProperty, !IsChecked);
                return;
            }

            if(IsChecked)
            {
                // Checked rests at X = 0. Dragging more than a quarter of the control width toward
                // unchecked flips the state; a shorter drag snaps back. Example: width 200 flips
                // past |X| = 50.
                if(Math.Abs(_transform.X) > ActualWidth / 4)
                {
                    SetCurrentValue(IsCheckedProperty, !IsChecked);
                    return;
                }

                UpdateState(true);
                return;
            }

            // Unchecked rests near X = -width/2, so a large |X| means the knob stayed close to the
            // unchecked side and snaps back. A smaller one means it was pulled toward checked and
            // flips.
            if(Math.Abs(_transform.X) > ActualWidth / 4)
            {
                UpdateState(true);
                return;
            }

            SetCurrentValue(IsCheckedProperty, !IsChecked);
        }

        /// <inheritdoc />
        protected override Size MeasureOverride(Size availableSize)
        {
            if (_togglePanel != null)
            {
                // Clears any width fixed by the previous pass so it does not limit this
                // measurement.
                _togglePanel.Width = double.NaN;

                // The panel is laid out one and a half times the inner width, so one third of it
                // is always hidden and the knob can slide. Example: inner width 100 gives a panel
                // of 150.
                Size sizeParent = new Size(
                    Math.Max(availableSize.Width  - BorderThickness.Left - BorderThickness.Right,  0) / 2 * 3,
                    Math.Max(availableSize.Height - BorderThickness.Top  - BorderThickness.Bottom, 0));

                _togglePanel.Measure(sizeParent);

                var szToggle = _togglePanel.DesiredSize;
                var dblDesiredWidth = szToggle.Width;
                // Reverses the 3/2 factor, so the control asks only for two thirds of the panel
                // plus the border. Example: panel 150 gives 100 plus the border.
                var szWanted = new Size(
                    szToggle.Width / 3 * 2 + BorderThickness.Left + BorderThickness.Right,
                    szToggle.Height + BorderThickness.Top + BorderThickness.Bottom);

                szWanted = base.MeasureOverride(szWanted);

                // Fixes the panel at its measured width, so its ActualWidth / 3 matches the slide
                // distance used in UpdateState.
                _togglePanel.Width = dblDesiredWidth;

                return szWanted;
            }

            return base.MeasureOverride(availableSize);
        }

        /// <inheritdoc />
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (_togglePanel != null)
            {
                var nRet = base.ArrangeOverride(arrangeBounds);

                // Uses the same 3/2 width as MeasureOverride, starting inside the border.
                _togglePanel.Arrange(new Rect(
                    new Point(BorderThickness.Left, BorderThickness.Top),
                    new Size(
                        (Math.Max(arrangeBounds.Width - BorderThickness.Left - BorderThickness.Right, 0) / 2) * 3,
                        Math.Max(arrangeBounds.Height - BorderThickness.Top - BorderThickness.Bottom, 0)))
                );

                // Update the state based on the size
                UpdateState(false);

                return nRet;
            }

            return base.ArrangeOverride(arrangeBounds);
        }

        /// <summary>
        /// Called when the IsChecked property is changed.
        /// </summary>
        protected virtual void OnIsCheckedChanged()
        {
            // Animates on every change, including ones from code or bindings, not only user input.
            UpdateState(true);
        }

        /// <inheritdoc />
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (e.Key != Key.Space)
                return;

            // Alt alone skips the toggle, but Alt together with Ctrl still allows it.
            if ((Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control)) == ModifierKeys.Alt)
                return;

            // While the mouse is captured, a drag or click is in progress and owns the state.
            if (IsMouseCaptured)
                return;

            // Only Space aimed at the switch itself counts, not Space bubbling up from inner
            // content.
            if (e.OriginalSource != this)
                return;

            // SetCurrentValue keeps any binding on IsChecked, which a plain assignment would
            // replace.
            SetCurrentValue(IsCheckedProperty, !IsChecked);
            e.Handled = true;
        }

        // Event handler for IsChecked property change
        private static void HandleIsCheckeckedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var toggle = dependencyObject as HorizontalToggleSwitch;
            if (toggle == null)
                return;

            // The knob starts moving before listeners are told, so handlers see the new state
            // already in motion.
            toggle.OnIsCheckedChanged();
            var handler = toggle.IsCheckedChanged;
            if (handler == null)
                return;

            handler();
        }

        // Event handler for thumb drag event
        private void HandleThumbDragged(object sender, DragDeltaEventArgs args)
        {
            // Determine the new value of the thumb position
            if (_transform != null)
            {
                // Clamps X between 0 (checked) and minus half the control width. Example: width
                // 200 keeps X in [-100, 0].
                var dblNew = Math.Min(_transform.X + args.HorizontalChange, 0);
                var dblVal = Math.Max(dblNew, ActualWidth / 2 * -1);

                _transform.X = dblVal;

                // Once movement passes 2 pixels the press stays a drag, even if the knob returns
                // near its start.
                if (!_movementWasBigEnough)
                    _movementWasBigEnough = Math.Abs(dblVal - (IsChecked ? 0 : -1 * _togglePanel.ActualWidth / 3)) > 2;
            }
        }

        // Updates the thumb position based on the IsChecked property
        private void UpdateState(bool animate)
        {
            // Stops any running animation and unhooks its Completed first, so a stale completion
            // cannot snap the knob to an older target.
            var storyBoard = _storyBoard;
            _storyBoard = null;

            if (storyBoard != null)
            {
                storyBoard.Completed -= HandleStoryBoardCompleted;
                storyBoard.Stop();
            }

            if (_togglePanel == null)
                return;
            
            double dblTargetPos;

            if(IsChecked)
            {
                dblTargetPos = 0;
            }

            else
            {
                // Shifts the panel left by its hidden third. Example: panel 150 gives X = -50.
                dblTargetPos = -1 * _togglePanel.ActualWidth / 3;
            }

            if (animate)
            {
                // Only the animated target is rounded; the direct set below keeps the exact value.
                AnimateTo(Math.Round(dblTargetPos));
                return;
            }

            if (_transform != null)
                _transform.X = dblTargetPos;
        }

        // Animates the thumb to the target position
        private void AnimateTo(double targetValue)
        {
            try
            {
                _storyBoard = new Storyboard();
                // Starts from the current X, so a drag or interrupted animation continues from
                // where the knob is.
                var doubleAnimation = new DoubleAnimation(_transform.X, targetValue, new Duration(TimeSpan.FromMilliseconds(100)));
                // Animates X of the TranslateTransform held in the panel's RenderTransform, not
                // _transform directly.
                Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("(0).(1)", new object[] { RenderTransformProperty, TranslateTransform.XProperty }));
                _storyBoard.Children.Add(doubleAnimation);

                Storyboard.SetTarget(_storyBoard, _togglePanel);
                _storyBoard.Completed += HandleStoryBoardCompleted;
                _storyBoard.Begin();
            }
            
            catch
            {
                // If the animation cannot be built or started, the knob jumps straight to the
                // target.
                if (_transform != null)
                    _transform.X = targetValue;
            }
        }

        // Handles the completion of the animation storyboard
        private void HandleStoryBoardCompleted(object sender, EventArgs args)
        {
            var storyBoard = _storyBoard;

            if (storyBoard != null)
            {
                // Stopping releases the animated value, so X is written below to hold the final
                // position.
                storyBoard.Completed -= HandleStoryBoardCompleted;
                storyBoard.Stop();
            }
            _storyBoard = null;

            if (_transform != null)
                _transform.X = IsChecked ? 0 : -1 * _togglePanel.ActualWidth / 3;
        }
    }
}
