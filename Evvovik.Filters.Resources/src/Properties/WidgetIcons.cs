namespace Evvovik.Filters.Resources.Properties
{
    /// <summary>
    ///   Pack URIs of the filter toolbar icons, read from WidgetIcons.resx.
    /// </summary>
    public class WidgetIcons
    {
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Null means lookups use the current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Internal, so no instance is made outside this assembly; every member is static.
        /// </summary>
        internal WidgetIcons()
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
                    resourceMan = new global::System.Resources.ResourceManager("Evvovik.Filters.Resources.Properties.WidgetIcons", typeof(WidgetIcons).Assembly);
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
        /// Each getter returns a URI string, null when the key is missing; the caller turns it into
        /// an image source.
        /// </summary>
        public static string Icon_GaussianBlurCommandWidget
        {
            get { return ResourceManager.GetString("Icon_GaussianBlurCommandWidget", resourceCulture); }
        }

        public static string Icon_InversionCommandWidget
        {
            get { return ResourceManager.GetString("Icon_InversionCommandWidget", resourceCulture); }
        }

        public static string Icon_NoiseReductionCommandWidget
        {
            get { return ResourceManager.GetString("Icon_NoiseReductionCommandWidget", resourceCulture); }
        }

        public static string Icon_OptimizationContrastCommandWidget
        {
            get { return ResourceManager.GetString("Icon_OptimizationContrastCommandWidget", resourceCulture); }
        }

        public static string Icon_PseudoColorsCommandWidget
        {
            get { return ResourceManager.GetString("Icon_PseudoColorsCommandWidget", resourceCulture); }
        }

        public static string Icon_ReliefCommandWidget
        {
            get { return ResourceManager.GetString("Icon_ReliefCommandWidget", resourceCulture); }
        }

        public static string Icon_ResetFilterCommandWidget
        {
            get { return ResourceManager.GetString("Icon_ResetFilterCommandWidget", resourceCulture); }
        }

        public static string Icon_SharpenCommandWidget
        {
            get { return ResourceManager.GetString("Icon_SharpenCommandWidget", resourceCulture); }
        }
    }
}
