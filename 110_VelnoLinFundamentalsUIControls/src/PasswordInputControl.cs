/*
 * A WPF templated control that edits a password through two template parts, a masked PasswordBox
 * and a clear TextBox. OnApplyTemplate looks up the parts, substitutes new detached elements for
 * any that are missing, and wires their events. Edits in either box go through
 * HandlePasswordChanged into the Password dependency property, which reads whichever box is
 * visible. Clicking the toggle copies the text across and swaps visibility, and clicking the error
 * symbol empties both boxes and clears PasswordInvalid.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Fundamentals.UI.Controls
{
    [TemplatePart(Name = "PART_ShowPasswordToggle", Type = typeof (IconToggleButton))]
    [TemplatePart(Name = "PART_MaskedText", Type = typeof (PasswordBox))]
    [TemplatePart(Name = "PART_ErrorSymbol", Type = typeof (System.Windows.Shapes.Rectangle))]
    [TemplatePart(Name = "PART_ClearText", Type = typeof (System.Windows.Controls.TextBox))]
    public class PasswordInputControl : System.Windows.Controls.Control
    {
        /// <summary>
        /// Assigned in OnApplyTemplate; these stay null until it has run.
        /// </summary>
        private System.Windows.Controls.TextBox _clearText;
        private PasswordBox _maskedText;
        private IconToggleButton _showPasswordToggle;
        private System.Windows.Shapes.Rectangle _errorSymbol;

        public static readonly DependencyProperty PasswordToggleToolTipProperty = DependencyProperty.Register("PasswordToggleToolTip", typeof(string), typeof(PasswordInputControl));
        public static readonly DependencyProperty PasswordInvalidProperty = DependencyProperty.Register("PasswordInvalid", typeof (bool), typeof (PasswordInputControl));
        /// <summary>
        /// Values flow only from the boxes into this property; setting Password from outside does
        /// not write into either box.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof (string), typeof (PasswordInputControl));

        public bool PasswordInvalid
        {
            get
            {
                return (bool)GetValue(PasswordInvalidProperty);
            }

            set
            {
                SetValue(PasswordInvalidProperty, value);
            }
        }

        public string Password
        {
            get
            {
                return (string) GetValue(PasswordProperty);
            }

            set
            {
                SetValue(PasswordProperty, value);
            }
        }

        /// <summary>
        /// Only Visible counts as masked, so a Hidden or Collapsed PasswordBox means clear-text
        /// mode.
        /// </summary>
        public bool IsPasswordMasked
        {
            get
            {
                return _maskedText.Visibility == Visibility.Visible;
            }
        }
       
        public string PasswordToggleToolTip
        {
            get
            {
                return (string) GetValue(PasswordToggleToolTipProperty);
            }

            set
            {
                SetValue(PasswordToggleToolTipProperty, value);
            }
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Handlers are detached from the previous parts first, so re-applying a template
            // leaves no old element raising events into this control.
            if(_errorSymbol != null) _errorSymbol.MouseUp -= ErrorSymbol_OnMouseUp;

            if (_maskedText != null)
            {
                _maskedText.PasswordChanged -= MaskedText_OnPasswordChanged;
            }
            
            if(_showPasswordToggle != null) _showPasswordToggle.Click -= ShowPasswordToggle_OnClick;

            if (_clearText != null)
            {
                _clearText.TextChanged -= ClearText_OnTextChanged;
            }
           
            // A missing part, or one of the wrong type, is replaced by a new element that is not
            // in the visual tree, so later code can use the fields without null checks.
            _errorSymbol = GetTemplateChild("PART_ErrorSymbol") as System.Windows.Shapes.Rectangle ?? new System.Windows.Shapes.Rectangle();
            _clearText = GetTemplateChild("PART_ClearText") as System.Windows.Controls.TextBox ?? new System.Windows.Controls.TextBox();
            _maskedText = GetTemplateChild("PART_MaskedText") as PasswordBox ?? new PasswordBox();
            _showPasswordToggle = GetTemplateChild("PART_ShowPasswordToggle") as IconToggleButton ?? new IconToggleButton();

            _errorSymbol.MouseUp += ErrorSymbol_OnMouseUp;

            _maskedText.PasswordChanged += MaskedText_OnPasswordChanged;

            _showPasswordToggle.Click += ShowPasswordToggle_OnClick;

            _clearText.TextChanged += ClearText_OnTextChanged;
        }

        //Event handler triggered upon password validation error dismissal by user
        private void ErrorSymbol_OnMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Each assignment raises its box's change event, so HandlePasswordChanged also sets
            // Password to the empty string.
            _clearText.Text = string.Empty;
            _maskedText.Password = string.Empty;
            // SetCurrentValue changes the value without replacing any binding on PasswordInvalid.
            SetCurrentValue(PasswordInvalidProperty, false);
        }

        //Event handler for masked text entry change in secure mode
        private void MaskedText_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            HandlePasswordChanged();
        }
        
        //Event handler for masked text entry change when not in secure mode
        private void ClearText_OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            HandlePasswordChanged();
        }

        //Shared logic for updating the password content per masked text field
        private void HandlePasswordChanged()
        {
            string passwordValue;
            // Both change handlers end here, and the visible box is always the source. For
            // example, when the toggle copies "abc" into the hidden TextBox while masked,
            // TextChanged fires, but this still reads "abc" from the PasswordBox.
            if (IsPasswordMasked)
            {
                passwordValue = _maskedText.Password;
            }
            else
            {
                passwordValue = _clearText.Text;
            }
            SetCurrentValue(PasswordProperty, passwordValue);
        }

        //Event handler for masked password toggle state
        private void ShowPasswordToggle_OnClick(object sender, RoutedEventArgs e)
        {
            TogglePasswordViewMode();
        }
        
        //Handles showing and hiding masked against clear text based on toggle state
        private void TogglePasswordViewMode()
        {
            // The text is copied before visibility is swapped, so the change event raised by the
            // copy reads the box being left, which holds the same text, and Password keeps its
            // value. Hidden, unlike Collapsed, keeps the box's layout space.
            if (!IsPasswordMasked)
            {
                _maskedText.Password = _clearText.Text;
                _clearText.Visibility = Visibility.Hidden;
                _maskedText.Visibility = Visibility.Visible;
            }
            else
            {
                _clearText.Text = _maskedText.Password;
                _maskedText.Visibility = Visibility.Hidden;
                _clearText.Visibility = Visibility.Visible;
            }
        }
    }
}
