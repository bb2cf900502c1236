/*
 * Describes settings categories and sections. The generic category validates its arguments, then
 * wraps its typed callbacks into UIElement callbacks on the non-generic base, so categories with
 * different view types share one untyped set of properties. Sections carry only display and
 * ordering data and are validated in the same way before any property is set.
 */
using System;
using System.Windows;

namespace Evvovik.Api.Common.V2.Settings
{
    public abstract class SettingsCategoryConfiguration
    {
        /// <summary>
        /// Protected internal, so only derived types or code in this assembly can construct the
        /// base.
        /// </summary>
        protected internal SettingsCategoryConfiguration()
        {
        }

        public SettingsScope Scope { get; protected set; }
        public string DisplayName { get; protected set; }
        public int OrderHint { get; protected set; }
        public Func<ISettingsContentController, UIElement> ViewFactory { get; protected set; }
        public Action<UIElement> GetSettingsForStorage { get; protected set; }
        public Action<UIElement> OnSettingsLoaded { get; protected set; }
    }

    public sealed class SettingsCategoryConfiguration<TView> : SettingsCategoryConfiguration where TView : UIElement
    {
        public SettingsCategoryConfiguration(SettingsScope scope, string displayName, int orderHint, Func<ISettingsContentController, TView> viewFactory, Action<TView> onSettingsSaving, Action<TView> onSettingsLoaded)
        {
            Assertion.NotNullOrWhiteSpace(displayName, nameof(displayName));
            Assertion.NotNull(viewFactory, nameof(viewFactory));
            Assertion.NotNull(onSettingsSaving, nameof(onSettingsSaving));
            Assertion.NotNull(onSettingsLoaded, nameof(onSettingsLoaded));
            // An orderHint of 0 passes; -1 throws "Assertion failed. orderHint >= 0".
            Assertion.IsTrue(orderHint >= 0, nameof(orderHint) + " >= 0");

            // The cast throws InvalidCastException if a view that is not a TView is passed in.
            GetSettingsForStorage = (view) => onSettingsSaving((TView) view);
            OnSettingsLoaded = (view) => onSettingsLoaded((TView) view);

            Scope = scope;
            DisplayName = displayName;
            OrderHint = orderHint;
            // Assignable without a wrapper because Func is covariant in its result and TView is a
            // reference type derived from UIElement.
            ViewFactory = viewFactory;
        }
    }

    public sealed class SettingsSectionConfiguration
    {
        public SettingsSectionConfiguration(string key, string displayName, string iconResourceKey, int orderHint)
        {
            Assertion.NotNullOrWhiteSpace(displayName, nameof(displayName));
            Assertion.NotNullOrWhiteSpace(iconResourceKey, nameof(iconResourceKey));
            Assertion.IsTrue(orderHint >= 0, nameof(orderHint) + " >= 0");

            DisplayName = displayName;
            IconResourceKey = iconResourceKey;
            OrderHint = orderHint;
            Key = key;
        }

        public string DisplayName { get; private set; }
        public string IconResourceKey { get; private set; }
        public int OrderHint { get; private set; }
        public string Key { get; private set; }
    }
}
