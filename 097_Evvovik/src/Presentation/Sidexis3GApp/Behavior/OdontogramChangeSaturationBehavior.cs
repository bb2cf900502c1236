/*
 * Drives a grayscale effect on a toggle button so that its level follows the check state. Checked
 * buttons get the selected level and unchecked ones the unselected level; both levels are read
 * once from configuration when the behavior is constructed. OnAttached hooks Checked, Unchecked,
 * MouseEnter and MouseLeave. A check change applies the level for the new state, hovering applies
 * the other state's level as a preview, and leaving restores the matching level. All of these go
 * through SetDesaturation, which does nothing while IsEnabled is false; turning IsEnabled on
 * applies the current level at once, and turning it off clears the button's Effect.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media.Effects;
using VelnoLin.Fundamentals.UI.Controls.Odontogram;
using VelnoLin.Tools;

namespace Evvovik.Presentation.Sidexis3GApp.Behavior
{
    /// <summary>
    ///     Behavior to change the saturation of an odontogram toggle button depending on its check state.
    /// </summary>
    internal class OdontogramChangeSaturationBehavior : Behavior<ToggleButton>
    {
        /// <summary>
        /// Level for an unchecked button, or for a checked button under the mouse; it is 0.4 when
        /// configuration gives no parsable value.
        /// </summary>
        private readonly double _saturationUnselectedItem;
        /// <summary>
        /// Level for a checked button, or for an unchecked button under the mouse; it is 1.0 when
        /// configuration gives no parsable value.
        /// </summary>
        private readonly double _saturationSelectedItem;

        public OdontogramChangeSaturationBehavior()
        {
            // The as-cast gives null when the section is absent and also when the section is not a
            // NameValueCollection; in both cases the two defaults are used.
            var section = ConfigurationManager.GetSection("OdontogramConfiguration") as NameValueCollection;
            if (section != null)
            {
                // A missing key makes Get return null, so TryParse fails and this level falls back
                // to its default on its own. The invariant culture makes "0.25" parse to 0.25
                // whatever the machine locale is.
                if (!double.TryParse(section.Get("SaturationUnselectedItem"), NumberStyles.Any, CultureInfo.InvariantCulture, out _saturationUnselectedItem))
                {
                    _saturationUnselectedItem = 0.4;
                }

                // Parsed the same way as the unselected level; it falls back on its own, so a bad
                // value here keeps the parsed unselected level.
                if (!double.TryParse(section.Get("SaturationSelectedItem"), NumberStyles.Any, CultureInfo.InvariantCulture, out _saturationSelectedItem))
                {
                    _saturationSelectedItem = 1.0;
                }
            }
            else
            {
                _saturationUnselectedItem = 0.4;
                _saturationSelectedItem = 1.0;
            }
        }

        #region Dependency Properties

        /// <summary>
        /// The change callback applies the level for the current check state as soon as the
        /// behavior is enabled, rather than waiting for the next check or mouse event.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyPropertyUtil.Register<bool, OdontogramChangeSaturationBehavior>(f => f.IsEnabled, (odontogramChangeSaturationBehavior, b, newValue) =>
                                                                                                        {
                                                                                                            if (newValue)
                                                                                                            {
                                                                                                                // AssociatedObject is null before OnAttached, so there
                                                                                                                // is no button to apply a level to yet.
                                                                                                                if (odontogramChangeSaturationBehavior.AssociatedObject == null)
                                                                                                                {
                                                                                                                    return;
                                                                                                                }

                                                                                                                var value = odontogramChangeSaturationBehavior.AssociatedObject.IsChecked;
                                                                                                                // An indeterminate (null) state on a three-state
                                                                                                                // button leaves the effect as it was.
                                                                                                                if (!value.HasValue)
                                                                                                                {
                                                                                                                    return;
                                                                                                                }

                                                                                                                if (value.Value)
                                                                                                                {
                                                                                                                    odontogramChangeSaturationBehavior.SetSaturationForSelectedItem();
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    odontogramChangeSaturationBehavior.SetSaturationForUnSelectedItem();
                                                                                                                }
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                // Disabling removes the whole Effect, so any effect
                                                                                                                // of another kind on the button is dropped too. When
                                                                                                                // the behavior is enabled again, SetDesaturation
                                                                                                                // creates a new GrayscaleEffect.
                                                                                                                odontogramChangeSaturationBehavior.AssociatedObject.Effect = null;
                                                                                                            }
                                                                                                        });

        #endregion

        #region Properties

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        #endregion

        #region Methods

        private void SetSaturationForSelectedItem()
        {
            SetDesaturation(_saturationSelectedItem);
        }

        private void SetSaturationForUnSelectedItem()
        {
            SetDesaturation(_saturationUnselectedItem);
        }

        /// <summary>
        /// Besides changes to IsEnabled, these four events are the only triggers that update the
        /// level.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Checked += OnCheckStatusChanged;
            AssociatedObject.Unchecked += OnCheckStatusChanged;
            AssociatedObject.MouseEnter += OnMouseEnter;
            AssociatedObject.MouseLeave += OnMouseLeave;
        }

        /// <summary>
        /// Removes the same four handlers, so the button no longer calls into this behavior after
        /// it is detached.
        /// </summary>
        protected override void OnDetaching()
        {
            AssociatedObject.Unchecked -= OnCheckStatusChanged;
            AssociatedObject.Checked -= OnCheckStatusChanged;
            AssociatedObject.MouseEnter -= OnMouseEnter;
            AssociatedObject.MouseLeave -= OnMouseLeave;
            base.OnDetaching();
        }

        /// <summary>
        /// Shared by Checked and Unchecked. It reads IsChecked again instead of relying on which
        /// event fired, so both events lead to one decision.
        /// </summary>
        private void OnCheckStatusChanged(object sender, RoutedEventArgs routedEventArgs)
        {
            var value = AssociatedObject.IsChecked;
            if (!value.HasValue)
            {
                return;
            }

            if (value.Value)
            {
                SetSaturationForSelectedItem();
            }
            else
            {
                SetSaturationForUnSelectedItem();
            }
        }

        /// <summary>
        /// Gated on IsEnabled, so check, hover and enable paths all stay inert while the behavior
        /// is disabled.
        /// </summary>
        private void SetDesaturation(double value)
        {
            if (!IsEnabled)
            {
                return;
            }

            // An existing GrayscaleEffect is reused, so repeated calls only change its factor. Any
            // other kind of effect is replaced by a new GrayscaleEffect.
            var grayscaleEffect = AssociatedObject.Effect as GrayscaleEffect ?? new GrayscaleEffect();
            AssociatedObject.Effect = grayscaleEffect;
            grayscaleEffect.DesaturationFactor = value;
        }

        /// <summary>
        /// Previews the toggled look: a checked button shows the unselected level and an unchecked
        /// one the selected level. With the defaults, an unchecked button goes from 0.4 to 1.0
        /// while hovered.
        /// </summary>
        private void OnMouseEnter(object sender, MouseEventArgs mouseEventArgs)
        {
            var value = AssociatedObject.IsChecked;
            if (!value.HasValue)
            {
                return;
            }

            if (value.Value)
            {
                SetSaturationForUnSelectedItem();
            }
            else
            {
                SetSaturationForSelectedItem();
            }
        }

        /// <summary>
        /// Ends the hover preview by applying the level that matches the check state again, the
        /// same choice that OnCheckStatusChanged makes.
        /// </summary>
        private void OnMouseLeave(object sender, MouseEventArgs mouseEventArgs)
        {
            var value = AssociatedObject.IsChecked;
            if (!value.HasValue)
            {
                return;
            }

            if (value.Value)
            {
                SetSaturationForSelectedItem();
            }
            else
            {
                SetSaturationForUnSelectedItem();
            }
        }

        #endregion
    }
}
