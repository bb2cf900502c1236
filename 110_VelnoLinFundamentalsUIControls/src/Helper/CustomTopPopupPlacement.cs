/*
 * Opens a Popup above its target, with the popup's left edge at the target's right edge, when the
 * IsEnabled attached property is set on it. Turning the property on creates an instance that
 * switches the popup to custom placement and adds its own callback. Turning it off finds that
 * instance in Lookup and detaches it. Lookup holds weak references, and entries whose instance has
 * been collected are pruned during the same scan.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace VelnoLin.Fundamentals.UI.Controls.Helper
{
    public class CustomTopPopupPlacement
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(CustomTopPopupPlacement), new PropertyMetadata(false, HandleIsEnabledChanged));
        /// <summary>
        /// The popup's callback delegate refers to its instance, so an instance stays reachable as
        /// long as its popup keeps that callback.
        /// </summary>
        private static readonly List<WeakReference<CustomTopPopupPlacement>> Lookup = new List<WeakReference<CustomTopPopupPlacement>>();
        private readonly Popup _popup;

        private CustomTopPopupPlacement(Popup popup)
        {
            _popup = popup;

            Popup.Placement = PlacementMode.Custom;
            popup.CustomPopupPlacementCallback = (CustomPopupPlacementCallback)Delegate.Combine(popup.CustomPopupPlacementCallback, new CustomPopupPlacementCallback(CustomPopupPlacementCallback));
        }

        private Popup Popup => _popup;

        public static void SetIsEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsEnabledProperty, value);
        }

        public static bool GetIsEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsEnabledProperty);
        }

        /// <summary>
        /// The property system calls this only when the value actually changes, so setting true
        /// twice in a row does not add a second instance.
        /// </summary>
        private static void HandleIsEnabledChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is Popup popup))
                return;

            if (GetIsEnabled(popup))
            {
                Lookup.Add(new WeakReference<CustomTopPopupPlacement>(new CustomTopPopupPlacement(popup)));
                return;
            }

            List<WeakReference<CustomTopPopupPlacement>> instanceReferenceList = new List<WeakReference<CustomTopPopupPlacement>>();

            foreach (WeakReference<CustomTopPopupPlacement> instanceReference in Lookup)
            {
                if (!instanceReference.TryGetTarget(out CustomTopPopupPlacement customTopPopupPlacement))
                {
                    instanceReferenceList.Add(instanceReference);
                }
                else if (customTopPopupPlacement.Popup == popup)
                {
                    customTopPopupPlacement.Detach();
                    instanceReferenceList.Add(instanceReference);
                }
            }

            // Removal waits until after the scan because changing a List during its foreach throws
            // InvalidOperationException.
            foreach (WeakReference<CustomTopPopupPlacement> instanceReference in instanceReferenceList)
                Lookup.Remove(instanceReference);
        }

        private void Detach()
        {
            Popup.CustomPopupPlacementCallback = null;
        }

        private CustomPopupPlacement[] CustomPopupPlacementCallback(
          Size popupsize,
          Size targetsize,
          Point offset)
        {
            FrameworkElement frameworkElement = Popup.PlacementTarget as FrameworkElement;
            // Without a FrameworkElement target there is no width to use, so the popup goes above
            // the target at x 0.
            if (frameworkElement == null)
                return new[]
                  {
                new CustomPopupPlacement(new Point(0.0, -popupsize.Height), PopupPrimaryAxis.None)
                  };
            // ActualWidth is in device-independent units while the offset is scaled, e.g. width
            // 100 at 150% scaling gives x = 150. The popup height is already in device pixels.
            DpiScale dpi = VisualTreeHelper.GetDpi(frameworkElement);
            // A negative y equal to the popup height puts the popup's bottom on the target's top.
            // For example, a popup 80 tall gets y = -80.
            return new[]
              {
            new CustomPopupPlacement(new Point((frameworkElement.ActualWidth * dpi.DpiScaleX), -popupsize.Height), PopupPrimaryAxis.None)
              };
        }
    }
}
