namespace Evvovik.Imaging3D.Resources.Properties
{
    /// <summary>
    ///   Pack URIs of the 3D workspace's icons, read from UIResources.resx.
    /// </summary>
    public class UIResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal UIResources()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Evvovik.Imaging3D.Resources.Properties.UIResources", typeof(UIResources).Assembly);
                }

                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>The icon of the 3D examination desk.</summary>
        public static string Icon3DExaminationDesk
        {
            get { return ResourceManager.GetString("Icon3DExaminationDesk", resourceCulture); }
        }
    }
}
