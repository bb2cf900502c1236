/*
 * Gives ToggleButtons a GrayscaleEffect whose DesaturationFactor depends on whether the button is
 * checked. Setting the attached IsEnabled property applies the effect at once, and clearing it
 * removes the effect. Static class handlers then reapply the effect on check, uncheck, mouse enter
 * and mouse leave, but only for buttons whose IsEnabled is true. Factor values come from the
 * optional attached OdontogramConfiguration collection. Without it, checked buttons get 1.0 and
 * unchecked buttons get 0.4.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;

namespace VelnoLin.Fundamentals.UI.Controls.Odontogram
{
	public abstract class OdontogramChangeSaturationHelper
	{
		public static readonly DependencyProperty IsEnabledProperty;
		public static readonly DependencyProperty OdontogramConfigurationProperty;

		static OdontogramChangeSaturationHelper()
		{
			// The default is null, and null makes both saturation methods use their built-in
			// values.
			OdontogramConfigurationProperty = DependencyProperty.RegisterAttached("OdontogramConfiguration", typeof(NameValueCollection), typeof(OdontogramChangeSaturationHelper), new PropertyMetadata(null));
			IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(OdontogramChangeSaturationHelper), new PropertyMetadata(false, new PropertyChangedCallback(IsEnabledChanged)));
			// Class handlers registered here fire for every ToggleButton in the application, so
			// each handler first checks IsEnabled on the sender.
			EventManager.RegisterClassHandler(typeof(ToggleButton), ToggleButton.MouseEnterEvent, new RoutedEventHandler(OnMouseEnter));
			EventManager.RegisterClassHandler(typeof(ToggleButton), ToggleButton.MouseLeaveEvent, new RoutedEventHandler(OnMouseLeave));
			EventManager.RegisterClassHandler(typeof(ToggleButton), ToggleButton.CheckedEvent, new RoutedEventHandler(OnCheckedChanged));
			EventManager.RegisterClassHandler(typeof(ToggleButton), ToggleButton.UncheckedEvent, new RoutedEventHandler(OnCheckedChanged));
		}

		public static NameValueCollection GetOdontogramConfiguration(DependencyObject element)
		{
			return (NameValueCollection)element.GetValue(OdontogramConfigurationProperty);
		}

		public static void SetIsEnabled(DependencyObject element, bool value)
		{
			element.SetValue(IsEnabledProperty, value);
		}

		public static bool GetIsEnabled(DependencyObject element)
		{
			return (bool)element.GetValue(IsEnabledProperty);
		}

		public static void SetOdontogramConfiguration(DependencyObject element, NameValueCollection value)
		{
			element.SetValue(OdontogramConfigurationProperty, value);
		}

		/// <summary>
		/// Acts only on ToggleButtons; setting the property on any other element stores the value
		/// and does nothing else.
		/// </summary>
		private static void IsEnabledChanged(object dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			var element = dependencyObject as ToggleButton;
			if (element == null)
				return;
			if (GetIsEnabled(element))
			{
				bool? isChecked = element.IsChecked;
				// An indeterminate (null) IsChecked leaves the current effect untouched.
				if (isChecked != null)
				{
					if (isChecked.GetValueOrDefault())
					{
						SetSaturationForSelectedItem(element);
						return;
					}
					SetSaturationForUnSelectedItem(element);
					return;
				}
			}
			else
			{
				// Only a GrayscaleEffect is removed, so any other effect set on the button stays
				// in place.
				if (element.Effect is GrayscaleEffect)
					element.Effect = null;
			}
		}

		private static void SetSaturationForSelectedItem(UIElement element)
		{
			double value = 1.0;
			NameValueCollection nameValueCollection = GetOdontogramConfiguration(element);
			if (nameValueCollection != null)
			{
				string format = nameValueCollection.Get("SaturationSelectedItem");
				// TryParse writes 0 to value when it fails, including for a missing key (null), so
				// the default must be restored; "0.8" gives 0.8 and an absent key gives 1.0.
				if (!Double.TryParse(format, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
					value = 1.0;
			}
			SetDesaturation(value, element);
		}

		private static void SetSaturationForUnSelectedItem(UIElement element)
		{
			double value = 0.4;
			NameValueCollection nameValueCollection = GetOdontogramConfiguration(element);
			if (nameValueCollection != null)
			{
				string setting = nameValueCollection.Get("SaturationUnselectedItem");
				// Same fallback as for selected items: a missing or unparsable
				// "SaturationUnselectedItem" restores 0.4 after TryParse zeroes value.
				if (!Double.TryParse(setting, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
					value = 0.4;
			}
			SetDesaturation(value, element);
		}

		private static void SetDesaturation(double value, UIElement element)
		{
			// Reuses the button's existing GrayscaleEffect when there is one, so repeated events
			// change one instance instead of allocating a new effect each time.
			GrayscaleEffect grayscaleEffect = element is UIElement uiElement ? uiElement.Effect as GrayscaleEffect : null;
			if (grayscaleEffect == null)
				grayscaleEffect = new GrayscaleEffect();
			grayscaleEffect.DesaturationFactor = value;
			// Assigning replaces any effect that is not a GrayscaleEffect.
			element.Effect = grayscaleEffect;
		}

		private static void OnCheckedChanged(object sender, object args)
		{
			var element = sender as ToggleButton;
			if (element == null || !GetIsEnabled(element))
				return;
			bool? isChecked = element.IsChecked;
			if (!isChecked.HasValue)
				return;
			if (isChecked.Value)
				SetSaturationForSelectedItem(element);
			else
				SetSaturationForUnSelectedItem(element);
		}

		/// <summary>
		/// Recomputes the effect from the current check state on hover, using the same selected and
		/// unselected values as OnCheckedChanged.
		/// </summary>
		private static void OnMouseEnter(object sender, object args)
		{
			var element = sender as ToggleButton;
			if (element == null || !GetIsEnabled(element))
				return;
			bool? isChecked = element.IsChecked;
			if (!isChecked.HasValue)
				return;
			if (isChecked.Value)
				SetSaturationForSelectedItem(element);
			else
				SetSaturationForUnSelectedItem(element);
		}

		/// <summary>
		/// Like OnMouseEnter, this reapplies the value for the current check state when the pointer
		/// leaves.
		/// </summary>
		private static void OnMouseLeave(object sender, object args)
		{
			var element = sender as ToggleButton;
			if (element == null || !GetIsEnabled(element))
				return;
			bool? isChecked = element.IsChecked;
			if (!isChecked.HasValue)
				return;
			if (isChecked.Value)
				SetSaturationForSelectedItem(element);
			else
				SetSaturationForUnSelectedItem(element);
		}
	}
}
