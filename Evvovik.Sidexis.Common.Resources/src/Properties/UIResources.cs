namespace Evvovik.Sidexis.Common.Resources.Properties
{
    /// <summary>
    ///   Pack URIs of the common icons, read from UIResources.resx.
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
                    resourceMan = new global::System.Resources.ResourceManager("Evvovik.Sidexis.Common.Resources.Properties.UIResources", typeof(UIResources).Assembly);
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
        /// Each getter returns a URI string, null when the key is missing; the view icons and the
        /// application icon share this one table.
        /// </summary>
        public static string Icon_3DView
        {
            get { return ResourceManager.GetString("Icon_3DView", resourceCulture); }
        }

        public static string Icon_AxialSliceView
        {
            get { return ResourceManager.GetString("Icon_AxialSliceView", resourceCulture); }
        }

        public static string Icon_CephAPView
        {
            get { return ResourceManager.GetString("Icon_CephAPView", resourceCulture); }
        }

        public static string Icon_CephLateralView
        {
            get { return ResourceManager.GetString("Icon_CephLateralView", resourceCulture); }
        }

        public static string Icon_EndoView
        {
            get { return ResourceManager.GetString("Icon_EndoView", resourceCulture); }
        }

        public static string Icon_MprView
        {
            get { return ResourceManager.GetString("Icon_MprView", resourceCulture); }
        }

        public static string PackUri_ApplicationIcon
        {
            get { return ResourceManager.GetString("PackUri_ApplicationIcon", resourceCulture); }
        }
    }
}
