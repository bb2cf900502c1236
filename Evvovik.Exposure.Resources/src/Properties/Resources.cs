using System.Globalization;
using System.Resources;

namespace Evvovik.Exposure.Resources.Properties
{
    /// <summary>
    /// The exposure texts, read from Resources.resx for the current UI culture. The indication snippets are
    /// the pairs "ButtonText_{modality}_{n}" (button) and "Diag_{modality}_{n}" (indication text).
    /// </summary>
    public class Resources
    {
        private static ResourceManager _resourceManager;

        internal Resources()
        {
        }

        public static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager("Evvovik.Exposure.Resources.Properties.Resources", typeof(Resources).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string ExposureSettingsSectionName => ResourceManager.GetString("ExposureSettingsSectionName", Culture);

        public static string ViewsetTemplateEditorTitle => ResourceManager.GetString("ViewsetTemplateEditorTitle", Culture);

        public static string ViewsetShortcutTitle => ResourceManager.GetString("ViewsetShortcutTitle", Culture);

        public static string Viewset_TemplatesTitle => ResourceManager.GetString("Viewset_TemplatesTitle", Culture);

        public static string ViewsetTemplateEditorGhostTextName => ResourceManager.GetString("ViewsetTemplateEditorGhostTextName", Culture);

        public static string ViewsetTemplateEditorGhostTextDescription => ResourceManager.GetString("ViewsetTemplateEditorGhostTextDescription", Culture);

        public static string ExposureGhostTextIndication => ResourceManager.GetString("ExposureGhostTextIndication", Culture);

        public static string ViewsetTemplateDeletedInfoMessage => ResourceManager.GetString("ViewsetTemplateDeletedInfoMessage", Culture);

        public static string NotEnoughMemoryVerbose => ResourceManager.GetString("NotEnoughMemoryVerbose", Culture);

        public static string NotEnoughDiskSpaceVerbose => ResourceManager.GetString("NotEnoughDiskSpaceVerbose", Culture);

        public static string ProcessOrderFail => ResourceManager.GetString("ProcessOrderFail", Culture);

        public static string ResumeViewsetFail => ResourceManager.GetString("ResumeViewsetFail", Culture);

        public static string HelpTitle => ResourceManager.GetString("HelpTitle", Culture);
    }
}
