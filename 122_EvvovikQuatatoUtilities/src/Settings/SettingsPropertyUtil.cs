namespace Evvovik.Quatato.Utilities.Settings
{
    using System;
    using System.Collections;
    using System.Configuration;

    public abstract class SettingsPropertyUtil
    {
        public static bool AttributeExists(SettingsProperty property, Type type)
        {
            IDictionaryEnumerator enumerator = property.Attributes.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    DictionaryEntry entry = (DictionaryEntry) enumerator.Current;
                    // Matches the exact runtime type only, so a subclass of the requested
                    // attribute type does not count; a non-Attribute value would throw here.
                    if (((Attribute) entry.Value).GetType() == type)
                    {
                        return true;
                    }
                }
            }
            finally
            {
                // The dictionary enumerator need not be disposable, so disposal happens only when
                // it is, even after an early return.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // False also when the property has no attributes.
            return false;
        }

        public static bool IsApplicationScopeSettings(SettingsProperty property)
        {
            return AttributeExists(property, typeof(ApplicationScopedSettingAttribute));
        }

        public static bool IsRoamingSettings(SettingsProperty property)
        {
            // Any SettingsManageabilityAttribute counts as roaming; its value is not checked.
            return AttributeExists(property, typeof(SettingsManageabilityAttribute));
        }

        public static bool IsUserScopeSettings(SettingsProperty property)
        {
            return AttributeExists(property, typeof(UserScopedSettingAttribute));
        }
    }
}
