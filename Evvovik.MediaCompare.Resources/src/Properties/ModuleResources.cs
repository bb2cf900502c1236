namespace Evvovik.MediaCompare.Resources.Properties
{
    /// <summary>
    ///   Pack URIs of the media compare module icons, read from ModuleResources.resx.
    /// </summary>
    public class ModuleResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Null means lookups use the current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ModuleResources()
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
                    resourceMan = new global::System.Resources.ResourceManager("Evvovik.MediaCompare.Resources.Properties.ModuleResources", typeof(ModuleResources).Assembly);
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
        /// Null when the key is missing from the .resx.
        /// </summary>
        public static string IconCompareDesk
        {
            get { return ResourceManager.GetString("IconCompareDesk", resourceCulture); }
        }
    }
}
