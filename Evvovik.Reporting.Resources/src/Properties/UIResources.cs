namespace Evvovik.Reporting.Resources.Properties
{
    /// <summary>
    ///   Pack URIs of the print preview toolbar icons, read from UIResources.resx.
    /// </summary>
    public class UIResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Null means lookups use the current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Internal, so no instance is made outside this assembly; every member is static.
        /// </summary>
        internal UIResources()
        {
        }

        /// <summary>
        /// Built on first use; the base name must equal the full name of the embedded .resx, or
        /// every lookup throws MissingManifestResourceException.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Evvovik.Reporting.Resources.Properties.UIResources", typeof(UIResources).Assembly);
                }

                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Each getter returns a URI string for a toolbar icon, null when the key is missing.
        /// </summary>
        public static string Icon_ZoomInWidget
        {
            get { return ResourceManager.GetString("Icon_ZoomInWidget", resourceCulture); }
        }

        public static string Icon_ZoomOutWidget
        {
            get { return ResourceManager.GetString("Icon_ZoomOutWidget", resourceCulture); }
        }

        public static string Icon_ShowFitWholePage
        {
            get { return ResourceManager.GetString("Icon_ShowFitWholePage", resourceCulture); }
        }

        public static string Icon_ShowFitToWidth
        {
            get { return ResourceManager.GetString("Icon_ShowFitToWidth", resourceCulture); }
        }

        public static string Icon_ShowActualSize
        {
            get { return ResourceManager.GetString("Icon_ShowActualSize", resourceCulture); }
        }

        public static string Icon_AnonymizedPatientInfoWidget
        {
            get { return ResourceManager.GetString("Icon_AnonymizedPatientInfoWidget", resourceCulture); }
        }
    }
}
