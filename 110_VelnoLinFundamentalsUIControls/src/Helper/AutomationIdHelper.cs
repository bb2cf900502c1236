/*
 * Builds dotted UI Automation ids for WPF elements from attached properties. An element with
 * IsEnabled set gets an id only when global generation is on, either through its inherited
 * IsGlobalEnabled value or on the application's main window. The id is its nearest ancestor's
 * AutomationId, a dot, and its own AutimationIdPart. All three properties share one change
 * callback, so the id is computed whenever any of them changes on the element, and only then.
 */
namespace VelnoLin.Fundamentals.UI.Controls.Helper
{
    using System;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Media;

    public class AutomationIdHelper
    {
        /// <summary>
        /// Per-element switch: while it is false the callback exits before anything else is
        /// checked.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(AutomationIdHelper), new PropertyMetadata(false, HandleIsEnabledChanged));
        /// <summary>
        /// Changing the part re-runs the same callback, so the id is rebuilt even when the part is
        /// assigned after IsEnabled.
        /// </summary>
        public static readonly DependencyProperty AutimationIdPartProperty = DependencyProperty.RegisterAttached("AutimationIdPart", typeof(string), typeof(AutomationIdHelper), new PropertyMetadata(null, HandleIsEnabledChanged));
        /// <summary>
        /// Inherits down the element tree, so setting it on a window or container enables
        /// generation for every descendant that also has IsEnabled.
        /// </summary>
        public static readonly DependencyProperty IsGlobalEnabledProperty = DependencyProperty.RegisterAttached("IsGlobalEnabled", typeof(bool), typeof(AutomationIdHelper), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, HandleIsEnabledChanged));

        public static void SetIsGlobalEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsGlobalEnabledProperty, value);
        }

        public static bool GetIsGlobalEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsGlobalEnabledProperty);
        }

        public static void SetAutimationIdPart(DependencyObject element, string value)
        {
            element.SetValue(AutimationIdPartProperty, value);
        }

        public static string GetAutimationIdPart(DependencyObject element)
        {
            return (string)element.GetValue(AutimationIdPartProperty);
        }

        public static void SetIsEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsEnabledProperty, value);
        }

        public static bool GetIsEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsEnabledProperty);
        }

        /// <summary>
        /// Checks run in order: the element's own flag, then its own or inherited global flag, and
        /// finally the main window's global flag. That last check needs both Application.Current
        /// and a main window, and returns quietly when either is missing.
        /// </summary>
        private static void HandleIsEnabledChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            if (!GetIsEnabled((DependencyObject)d))
            {
                return;
            }

            if (GetIsGlobalEnabled((DependencyObject)d))
            {
                CreateAutomationId(d);
                return;
            }

            if (Application.Current == null || Application.Current.MainWindow == null)
            {
                return;
            }

            if (GetIsGlobalEnabled(Application.Current.MainWindow))
            {
                CreateAutomationId(d);
            }
        }

        /// <summary>
        /// Ancestor id "Main" and part "Save" give "Main.Save". A null part formats as empty and
        /// yields "Main.". With no ancestor id found, the element's AutomationId is left untouched.
        /// </summary>
        private static void CreateAutomationId(object dependencyObject)
        {
            DependencyObject parent = FindParentWithAutomationId(dependencyObject);
            if (parent != null)
            {
                AutomationProperties.SetAutomationId((DependencyObject)dependencyObject, string.Format("{0}.{1}", AutomationProperties.GetAutomationId(parent), GetAutimationIdPart((DependencyObject)dependencyObject)));
            }
        }

        /// <summary>
        /// Recurses one parent at a time until an ancestor's AutomationId is not null, empty or
        /// whitespace, and returns null at the root. An element not yet in a tree has no parent, so
        /// it gets no id at that moment.
        /// </summary>
        private static DependencyObject FindParentWithAutomationId(object element)
        {
            if (element == null)
            {
                return null;
            }

            DependencyObject parent = TryGetParent(element);
            if (parent == null)
            {
                var frameworkElement = element as FrameworkElement;
                if (frameworkElement == null)
                {
                    return null;
                }

                parent = frameworkElement.Parent;
                if (parent == null)
                {
                    return null;
                }
            }

            if (string.IsNullOrWhiteSpace(AutomationProperties.GetAutomationId(parent)))
            {
                return FindParentWithAutomationId(parent);
            }

            // The first parent has an id!
            return parent;
        }

        /// <summary>
        /// The visual parent is preferred, with the logical parent as fallback.
        /// VisualTreeHelper.GetParent throws for objects that are not Visual or Visual3D, so each
        /// lookup is wrapped and a failure just leaves the result null.
        /// </summary>
        private static DependencyObject TryGetParent(object element)
        {
            DependencyObject parent = null;

            if (parent == null)
            {
                try
                {
                    parent = VisualTreeHelper.GetParent((DependencyObject)element);
                }
                catch (Exception)
                {
                    // ignore
                }
            }

            if (parent == null)
            {
                try
                {
                    parent = LogicalTreeHelper.GetParent((DependencyObject)element);
                }
                catch (Exception)
                {
                    // ignore
                }
            }

            return parent;
        }
    }
}
