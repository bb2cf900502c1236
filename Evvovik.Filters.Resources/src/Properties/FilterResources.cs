namespace Evvovik.Filters.Resources.Properties
{
    /// <summary>
    ///   Display names of the view filters, read from FilterResources.resx.
    /// </summary>
    public class FilterResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Null means lookups use the current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Internal, so no instance is made outside this assembly; every member is static.
        /// </summary>
        internal FilterResources()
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
                    resourceMan = new global::System.Resources.ResourceManager("Evvovik.Filters.Resources.Properties.FilterResources", typeof(FilterResources).Assembly);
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
        /// Each getter returns null when the key is missing from the .resx and its culture
        /// fallbacks.
        /// </summary>
        public static string FilterName_Blur
        {
            get { return ResourceManager.GetString("FilterName_Blur", resourceCulture); }
        }

        public static string FilterName_DAK
        {
            get { return ResourceManager.GetString("FilterName_DAK", resourceCulture); }
        }

        public static string FilterName_Inversion
        {
            get { return ResourceManager.GetString("FilterName_Inversion", resourceCulture); }
        }

        public static string FilterName_NoiseReduction
        {
            get { return ResourceManager.GetString("FilterName_NoiseReduction", resourceCulture); }
        }

        public static string FilterName_OptimizationContrast
        {
            get { return ResourceManager.GetString("FilterName_OptimizationContrast", resourceCulture); }
        }

        public static string FilterName_Relief
        {
            get { return ResourceManager.GetString("FilterName_Relief", resourceCulture); }
        }

        public static string FilterName_Sharpen
        {
            get { return ResourceManager.GetString("FilterName_Sharpen", resourceCulture); }
        }
    }
}
