using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// The NumericUpDown base class.
    /// </summary>
    /// <typeparam name="T">The type of NumericUpDown.</typeparam>
    public abstract class NumericUpDownBase<T> : Control where T : struct, IFormattable, IComparable<T>
    {
        private TextBox _textBox;
        private ButtonBase _increaseButton;
        private ButtonBase _decreaseButton;
        private bool _isInternalChange;

        /// <summary>
        /// Identifies the <see cref="Value"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty;

        /// <summary>
        /// Identifies the <see cref="DisplayValue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayValueProperty;

        /// <summary>
        /// Identifies the <see cref="Change"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ChangeProperty;

        /// <summary>
        /// Identifies the <see cref="Minimum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty;

        /// <summary>
        /// Identifies the <see cref="Maximum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty;

        /// <summary>
        /// Identifies the <see cref="Orientation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty;

        /// <summary>
        /// Identifies the <see cref="DisplayValueStringFormat"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayValueStringFormatProperty;

        /// <summary>
        /// Identifies the <see cref="IsNativeUse"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsNativeUseProperty;

        /// <summary>
        /// Initializes static members of the <see cref="NumericUpDownBase{T}"/> class.
        /// </summary>
        static NumericUpDownBase()
        {
            ValueProperty =
                DependencyProperty.Register(
                    "Value",
                    typeof(T),
                    typeof(NumericUpDownBase<T>),
                    new PropertyMetadata(default(T), HandleValueChanged, HandleCoerceValue));

            DisplayValueProperty =
                DependencyProperty.Register(
                    "DisplayValue",
                    typeof(string),
                    typeof(NumericUpDownBase<T>),
                    new PropertyMetadata(default(T).ToString(), HandleDisplayValueChanged, HandleCoerceDisplayValue));

            ChangeProperty =
                DependencyProperty.Register(
                    "Change",
                    typeof(T),
                    typeof(NumericUpDownBase<T>),
                    new PropertyMetadata(default(T)));

            MinimumProperty =
                DependencyProperty.Register(
                    "Minimum",
                    typeof(T),
                    typeof(NumericUpDownBase<T>),
                    new PropertyMetadata(default(T)));

            MaximumProperty =
                DependencyProperty.Register(
                    "Maximum",
                    typeof(T),
                    typeof(NumericUpDownBase<T>),
                    new PropertyMetadata(default(T)));

            OrientationProperty =
                DependencyProperty.Register(
                    "Orientation",
                    typeof(Orientation),
                    typeof(NumericUpDownBase<T>),
                    new PropertyMetadata(Orientation.Horizontal));

            DisplayValueStringFormatProperty =
                DependencyProperty.Register(
                    "DisplayValueStringFormat",
                    typeof(string),
                    typeof(NumericUpDownBase<T>),
                    new PropertyMetadata(string.Empty, HandleDisplayValueStringFormatChanged));

            IsNativeUseProperty =
               DependencyProperty.Register(
                   "IsNativeUse",
                   typeof(bool),
                   typeof(NumericUpDownBase<T>),
                   new PropertyMetadata(false));

            // This is a class handler for every Click bubbling through the control.
            // OnButtonClicked filters on the original source, so only the two template buttons
            // take effect.
            EventManager.RegisterClassHandler(
                typeof(NumericUpDownBase<T>),
                ButtonBase.ClickEvent,
                new RoutedEventHandler(HandleRepeatButtonClick));

            // The text box's PreviewTextInput tunnels through this control first. Setting Handled
            // here stops the character before the text box inserts it.
            EventManager.RegisterClassHandler(
                typeof(NumericUpDownBase<T>),
                TextBox.PreviewTextInputEvent,
                new RoutedEventHandler(HandleTextBoxPreviewTextInput));
        }


        /// <summary>
        /// Gets or sets if the native SpinButton is shown or not.
        /// </summary>
        public bool IsNativeUse
        {
            get
            {
                return (bool)this.GetValue(IsNativeUseProperty);
            }

            set
            {
                this.SetValue(IsNativeUseProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the direction the increase and decrease <see cref="Button"/>s face in relation to each other.
        /// </summary>
        public Orientation Orientation
        {
            get
            {
                return (Orientation)this.GetValue(OrientationProperty);
            }

            set
            {
                this.SetValue(OrientationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Maximum"/> of the <see cref="NumericUpDownBase{T}"/>'s possible values.
        /// </summary>
        public T Maximum
        {
            get
            {
                return (T)this.GetValue(MaximumProperty);
            }

            set
            {
                this.SetValue(MaximumProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Minimum"/> of the <see cref="NumericUpDownBase{T}"/>'s possible values.
        /// </summary>
        public T Minimum
        {
            get
            {
                return (T)this.GetValue(MinimumProperty);
            }

            set
            {
                this.SetValue(MinimumProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of the <see cref="NumericUpDownBase{T}"/>.
        /// </summary>
        public T Value
        {
            get
            {
                return (T)this.GetValue(ValueProperty);
            }

            set
            {
                this.SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the string format of the <see cref="DisplayValue"/>.
        /// </summary>
        public string DisplayValueStringFormat
        {
            get
            {
                return (string)this.GetValue(DisplayValueStringFormatProperty);
            }

            set
            {
                this.SetValue(DisplayValueStringFormatProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the amount the <see cref="Value"/> changes with each press of the increase/decrease buttons.
        /// </summary>
        public T Change
        {
            get
            {
                return (T)this.GetValue(ChangeProperty);
            }

            set
            {
                this.SetValue(ChangeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value that is displayed in the <see cref="TextBox"/>.
        /// </summary>
        public string DisplayValue
        {
            get
            {
                return (string)this.GetValue(DisplayValueProperty);
            }

            set
            {
                this.SetValue(DisplayValueProperty, value);
            }
        }

        /// <summary>
        /// Called when ApplyTemplate is called.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A missing template part is replaced by a detached control, so the fields are never
            // null after the template is applied. A detached button never raises Click inside this
            // control, so its stepping is simply inert.
            this._textBox = this.GetTemplateChild("PART_TextBox") as TextBox ?? new TextBox();
            this._increaseButton = this.GetTemplateChild("PART_IncreaseButton") as ButtonBase ?? new Button();
            this._decreaseButton = this.GetTemplateChild("PART_DecreaseButton") as ButtonBase ?? new Button();
        }

        /// <summary>
        /// Called before the MouseWheel event occurs.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
            // Scrolling up increases the value. A zero delta does nothing. The event is left
            // unhandled when the limit is reached, so the wheel can still scroll a parent.
            if (e.Delta > 0)
            {
                if (!this.CanIncreaseValue())
                {
                    return;
                }

                this.IncreaseValue();
                e.Handled = true;
            }
            else if (e.Delta < 0)
            {
                if (!this.CanDecreaseValue())
                {
                    return;
                }

                this.DecreaseValue();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Called when the LostKeyboardFocus event occurs.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            // Reformats the text once focus leaves, which normalises partial or unparsed input
            // back to the current Value. The comparison avoids a redundant write.
            string formatedDisplayValue = this.GetFormatedDisplayValue();
            if (this.DisplayValue != formatedDisplayValue)
            {
                this.DisplayValue = formatedDisplayValue;
            }
        }

        /// <summary>
        /// Updates all PropertyMetadata base values on any type that derives from <see cref="NumericUpDownBase{T}"/>
        /// </summary>
        /// <param name="type">Type to alter DependencyProperties on.</param>
        /// <param name="change">Change property</param>
        /// <param name="minValue">Min property</param>
        /// <param name="maxValue">Max property</param>
        /// <param name="format">StringFormat property</param>
        protected static void UpdatePropertyMetadata(Type type, T? change, T? minValue, T? maxValue, string format)
        {
            ChangeProperty.OverrideMetadata(type,
                new FrameworkPropertyMetadata(change));

            MaximumProperty.OverrideMetadata(type,
                new FrameworkPropertyMetadata(maxValue));

            MinimumProperty.OverrideMetadata(type,
                new FrameworkPropertyMetadata(minValue));

            DisplayValueStringFormatProperty.OverrideMetadata(type,
                 new FrameworkPropertyMetadata(format));

            // The initial text is the formatted default(T), so it matches what the format will
            // later produce. This uses ToString(format, CurrentCulture) directly, so even an empty
            // format takes this overload.
            DisplayValueProperty.OverrideMetadata(type,
                 new FrameworkPropertyMetadata(default(T).ToString(format, CultureInfo.CurrentCulture)));
        }

        private static void HandleDisplayValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is NumericUpDownBase<T>))
            {
                return;
            }

            (d as NumericUpDownBase<T>).OnDisplayValueChanged();
        }

        private void OnDisplayValueChanged()
        {
            // While this flag is set, the change came from OnValueChanged. Parsing it back into
            // Value here would re-enter that method.
            if (_isInternalChange)
            {
                return;
            }

            try
            {
                _isInternalChange = true;
                // Text that does not parse leaves Value as it was. The mismatch stays visible
                // until focus is lost, and then OnLostKeyboardFocus rewrites the text from Value.
                if (this.TryParse(this.DisplayValue, out T result))
                {
                    // Setting Value runs its coercion and then OnValueChanged with the flag set.
                    // That writes the reformatted text back, for example "007" becomes "7".
                    this.Value = result;
                }
            }
            finally
            {
                _isInternalChange = false;
            }
        }

        private static object HandleCoerceDisplayValue(DependencyObject sender, object basevalue)
        {
            var control = sender as NumericUpDownBase<T>;
            if (control == null)
            {
                return basevalue;
            }

            var displayValue = (string)basevalue;
            T value;
            if (control.TryParse(displayValue, out value))
            {
                // The argument order makes IsSmallerThan(Maximum, value) mean value is above
                // Maximum, and IsGreaterThan(Minimum, value) mean value is below Minimum. Maximum
                // is checked first, so if Minimum is greater than Maximum, the Maximum check
                // decides first.
                if (control.IsSmallerThan(control.Maximum, value))
                {
                    // The clamped bound is returned unformatted, ignoring
                    // DisplayValueStringFormat. Example: with Maximum 100, typed text "150"
                    // becomes "100".
                    return control.Maximum.ToString();
                }

                if (control.IsGreaterThan(control.Minimum, value))
                {
                    return control.Minimum.ToString();
                }
            }

            // Text that fails to parse is kept unchanged. Only a number that parses is clamped.
            return basevalue;
        }

        /// <summary>
        /// Value is clamped to the range [Minimum, Maximum] with the same order of checks as the
        /// text. The bounds have no change callback, so changing Minimum or Maximum does not
        /// re-clamp an existing Value.
        /// </summary>
        private static object HandleCoerceValue(DependencyObject sender, object basevalue)
        {
            var control = sender as NumericUpDownBase<T>;
            if (control == null)
            {
                return basevalue;
            }

            T value = (T)basevalue;
            if (control.IsSmallerThan(control.Maximum, value))
            {
                return control.Maximum;
            }

            if (control.IsGreaterThan(control.Minimum, value))
            {
                return control.Minimum;
            }

            return basevalue;
        }

        private static void HandleValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is NumericUpDownBase<T>))
            {
                return;
            }

            (d as NumericUpDownBase<T>).OnValueChanged();
        }

        /// <summary>
        /// A new format only has to re-render the current Value, so this reuses the handler for a
        /// Value change.
        /// </summary>
        private static void HandleDisplayValueStringFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is NumericUpDownBase<T>))
            {
                return;
            }

            (d as NumericUpDownBase<T>).OnValueChanged();
        }

        private string GetFormatedDisplayValue()
        {
            T value = this.Value;
            // An empty or whitespace-only format falls back to ToString() with no arguments. That
            // form ignores the explicit CultureInfo.CurrentCulture passed in the other branch.
            if (string.IsNullOrWhiteSpace(this.DisplayValueStringFormat))
            {
                return value.ToString();
            }

            return value.ToString(this.DisplayValueStringFormat, CultureInfo.CurrentCulture);
        }

        private void OnValueChanged()
        {
            string formatedDisplayValue = this.GetFormatedDisplayValue();

            // When the flag is set, the update was started by the text. The text is overwritten
            // only if it differs from the formatted value, so an unchanged string is not written
            // back.
            if (_isInternalChange)
            {
                if (formatedDisplayValue != this.DisplayValue)
                {
                    this.DisplayValue = formatedDisplayValue;
                }

                return;
            }

            try
            {
                _isInternalChange = true;
                // The flag stops OnDisplayValueChanged from parsing this text back into Value.
                this.DisplayValue = formatedDisplayValue;
            }
            finally
            {
                _isInternalChange = false;
            }
        }

        private static void HandleTextBoxPreviewTextInput(object sender, RoutedEventArgs args)
        {
            NumericUpDownBase<T> control = sender as NumericUpDownBase<T>;
            if (control == null)
            {
                return;
            }

            TextCompositionEventArgs compositionArgs = args as TextCompositionEventArgs;
            if (compositionArgs == null)
            {
                return;
            }

            control.TextBoxPreviewTextInput(compositionArgs);
        }

        private void TextBoxPreviewTextInput(TextCompositionEventArgs compositionArgs)
        {
            // This is null until OnApplyTemplate has run. Until then, typed input passes
            // unchecked.
            if (this._textBox == null)
            {
                return;
            }

            // Rebuilds the text as it would read after this keystroke, with the typed text
            // replacing the current selection. Example: with text "12", the caret at index 1 and
            // nothing selected, typing "5" gives "152". The whole candidate is then parsed, not
            // the single typed character.
            string textBefore = this._textBox.Text.Substring(0, this._textBox.SelectionStart);
            int selectionEnd = this._textBox.SelectionStart + this._textBox.SelectionLength;
            string textAfter = selectionEnd >= this._textBox.Text.Length
                ? string.Empty
                : this._textBox.Text.Substring(selectionEnd);
            string text = string.Concat(textBefore, compositionArgs.Text, textAfter);

            string incomingText = text?.Trim();
            // A lone minus sign is let through even though it does not parse, so a negative number
            // can be typed one character at a time.
            if (incomingText == "-")
            {
                return;
            }

            // When IsNativeUse is false, only parseability is checked, so an out-of-range number
            // can still be typed. The coercion of DisplayValue later pulls it back to Minimum or
            // Maximum.
            if (!this.IsNativeUse)
            {
                compositionArgs.Handled = !this.TryParse(text, out T _);
                return;
            }

            if (!this.TryParse(text, out T newValue))
            {
                compositionArgs.Handled = true;
                return;
            }

            // When IsNativeUse is true, a keystroke that goes above Maximum, or below Minimum with a
            // negative number, is rejected outright instead of being clamped afterwards. A positive
            // number below Minimum is let through, since more digits can still bring it into range.
            if (this.IsSmallerThan(this.Maximum, newValue))
            {
                compositionArgs.Handled = true;
                return;
            }

            if (this.IsGreaterThan(this.Minimum, newValue) && this.IsSmallerThan(newValue, default(T)))
            {
                compositionArgs.Handled = true;
                return;
            }
        }

        private static void HandleRepeatButtonClick(object sender, RoutedEventArgs args)
        {
            NumericUpDownBase<T> numericUpDownBase = sender as NumericUpDownBase<T>;
            if (numericUpDownBase == null)
            {
                return;
            }

            if (args == null)
            {
                return;
            }

            numericUpDownBase.OnButtonClicked(args.OriginalSource);
        }

        private void OnButtonClicked(object originalSource)
        {
            // Reference comparison with the template part. A click from any other element inside
            // the template is ignored.
            if (this._increaseButton == originalSource)
            {
                if (!this.CanIncreaseValue())
                {
                    return;
                }

                this.IncreaseValue();
            }
            else if (this._decreaseButton == originalSource)
            {
                if (!this.CanDecreaseValue())
                {
                    return;
                }

                this.DecreaseValue();
            }
        }

        /// <summary>
        /// Performs the decrease value operation. Called when the UI for decreasing the value is activated.
        /// </summary>
        protected abstract void DecreaseValue();

        /// <summary>
        /// Checks whether the value can be decreased or not.
        /// </summary>
        /// <returns>Returns true if the <see cref="Value"/> can decrease, otherwise returns false.</returns>
        protected abstract bool CanDecreaseValue();

        /// <summary>
        /// Checks whether the value can be increased or not.
        /// </summary>
        /// <returns>Returns true if the <see cref="Value"/> can increase, otherwise returns false.</returns>
        protected abstract bool CanIncreaseValue();

        /// <summary>
        /// Performs the increase value operation. Called when the UI for increasing the value is activated.
        /// </summary>
        protected abstract void IncreaseValue();

        /// <summary>
        /// Tries to parse a string to T.
        /// </summary>
        /// <param name="text">The string to be parsed.</param>
        /// <param name="result">The result.</param>
        /// <returns>Returns true if the parse succeeded, otherwise returns false.</returns>
        protected abstract bool TryParse(string text, out T result);

        /// <summary>
        /// Returns whether the first value is greater than the second.
        /// </summary>
        /// <param name="valueOne">The first value.</param>
        /// <param name="valueTwo">The second value.</param>
        /// <returns>Returns true if the first value is greater than the second, otherwise returns false.</returns>
        protected abstract bool IsGreaterThan(T valueOne, T valueTwo);

        /// <summary>
        /// Returns whether the first value is smaller than the second.
        /// </summary>
        /// <param name="valueOne">The first value.</param>
        /// <param name="valueTwo">The second value.</param>
        /// <returns>Returns true if the first value is smaller than the second, otherwise returns false.</returns>
        protected abstract bool IsSmallerThan(T valueOne, T valueTwo);
    }
}
