namespace Evvovik.Filters.Resources.Properties
{
    /// <summary>
    ///   Tool tips of the filter toolbar buttons, read from WidgetResources.resx.
    /// </summary>
    public class WidgetResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Null means lookups use the current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Internal, so no instance is made outside this assembly; every member is static.
        /// </summary>
        internal WidgetResources()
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
                    resourceMan = new global::System.Resources.ResourceManager("Evvovik.Filters.Resources.Properties.WidgetResources", typeof(WidgetResources).Assembly);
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
        /// Each command has a Disabled and an Enabled tool tip, chosen by the button's state; a key
        /// missing from the .resx returns null.
        /// </summary>
        public static string ToolTip_DisabledInversionCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_DisabledInversionCommandWidget", resourceCulture); }
        }

        public static string ToolTip_DisabledLowpassCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_DisabledLowpassCommandWidget", resourceCulture); }
        }

        public static string ToolTip_DisabledNoiseReductionCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_DisabledNoiseReductionCommandWidget", resourceCulture); }
        }

        public static string ToolTip_DisabledOptimizationContrastCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_DisabledOptimizationContrastCommandWidget", resourceCulture); }
        }

        public static string ToolTip_DisabledPseudoColorsCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_DisabledPseudoColorsCommandWidget", resourceCulture); }
        }

        public static string ToolTip_DisabledReliefCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_DisabledReliefCommandWidget", resourceCulture); }
        }

        public static string ToolTip_DisabledSharpenCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_DisabledSharpenCommandWidget", resourceCulture); }
        }

        public static string ToolTip_EnabledInversionCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_EnabledInversionCommandWidget", resourceCulture); }
        }

        public static string ToolTip_EnabledLowpassCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_EnabledLowpassCommandWidget", resourceCulture); }
        }

        public static string ToolTip_EnabledNoiseReductionCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_EnabledNoiseReductionCommandWidget", resourceCulture); }
        }

        public static string ToolTip_EnabledOptimizationContrastCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_EnabledOptimizationContrastCommandWidget", resourceCulture); }
        }

        public static string ToolTip_EnabledPseudoColorsCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_EnabledPseudoColorsCommandWidget", resourceCulture); }
        }

        public static string ToolTip_EnabledReliefCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_EnabledReliefCommandWidget", resourceCulture); }
        }

        /// <summary>
        /// Reset has an Enabled entry but no plain Disabled one; its disabled text is the
        /// NoFilterApplied entry below.
        /// </summary>
        public static string ToolTip_EnabledResetFilterCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_EnabledResetFilterCommandWidget", resourceCulture); }
        }

        public static string ToolTip_EnabledSharpenCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_EnabledSharpenCommandWidget", resourceCulture); }
        }

        /// <summary>
        /// Shown while reset is disabled because no filter is applied.
        /// </summary>
        public static string ToolTip_NoFilterApplied_DisabledResetFilterCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_NoFilterApplied_DisabledResetFilterCommandWidget", resourceCulture); }
        }
    }
}
