namespace Evvovik.MediaDisplay.Resources.Properties
{
    /// <summary>
    ///   Pack URIs of the light desk module icons, read from ModuleResources.resx.
    /// </summary>
    public class ModuleResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ModuleResources()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Evvovik.MediaDisplay.Resources.Properties.ModuleResources", typeof(ModuleResources).Assembly);
                }

                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string IconLightDesk
        {
            get { return ResourceManager.GetString("IconLightDesk", resourceCulture); }
        }

        public static string Icon_AutoLayoutCommandWidget
        {
            get { return ResourceManager.GetString("Icon_AutoLayoutCommandWidget", resourceCulture); }
        }

        public static string Icon_TogglePositionGuideWidget
        {
            get { return ResourceManager.GetString("Icon_TogglePositionGuideWidget", resourceCulture); }
        }
    }
}
