/*
 * Exposes application settings through one shared instance derived from ApplicationSettingsBase,
 * which callers reach through the static Default property.
 */
using System.Windows;
using System.Resources;
using System.Runtime.CompilerServices;
using Evvovik.MediaCompare.Properties;

namespace Evvovik.MediaCompare.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.5.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// SettingsBase.Synchronized wraps the new instance so that concurrent access is
        /// serialized; the instance is built once, when the type initializes.
        /// </summary>
        private static Settings defaultInstance = (Settings)global::System.Configuration.SettingsBase.Synchronized(new Settings());

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        public Settings()
        {
        }
    }
}
