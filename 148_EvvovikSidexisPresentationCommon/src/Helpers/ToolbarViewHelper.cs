/*
 * Attached property for a ToolbarView that, when set to true, gives the view an accordion state
 * keeper built from the view's own user manager and categorized configuration. The keeper is
 * handed over through AccordionHelper's attached property, so the accordion state logic lives
 * there.
 */
using System.Windows;
using VelnoLin.Fundamentals.UI.Controls;
using VelnoLin.Shell.Widgets;

namespace Evvovik.Sidexis.Presentation.Common.Helpers
{
    public class ToolbarViewHelper
    {
        #region Public Properties

        public static readonly DependencyProperty IsStateKeeperEnabledProperty = DependencyProperty.RegisterAttached(
            name: "IsStateKeeperEnabled",
            propertyType: typeof(bool),
            ownerType: typeof(ToolbarViewHelper),
            defaultMetadata: new PropertyMetadata(defaultValue: false, propertyChangedCallback: OnIsStateKeeperEnabledChanged));

        public static bool GetIsStateKeeperEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(dp: IsStateKeeperEnabledProperty);
        }

        public static void SetIsStateKeeperEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(dp: IsStateKeeperEnabledProperty, value: value);
        }

        private static void OnIsStateKeeperEnabledChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            // The value is read back instead of taking eventArgs.NewValue, and only true on a
            // ToolbarView acts, so setting false leaves any keeper already assigned in place.
            if (dependencyObject is ToolbarView toolbarView && GetIsStateKeeperEnabled(obj: toolbarView))
            {
                // Each switch to true builds a new keeper from the UserManager and
                // OwsCategorizedConfiguration the view holds at that moment, so those should
                // already be set.
                AccordionStateKeeper<ToolbarAccordionConfiguration> accordionStateKeeper = new(
                    userManager: toolbarView.UserManager,
                    owsConfiguration: toolbarView.OwsCategorizedConfiguration);
                AccordionHelper.SetAccordionStateKeeper(obj: toolbarView, value: accordionStateKeeper);
            }
        }

        #endregion
    }
}
