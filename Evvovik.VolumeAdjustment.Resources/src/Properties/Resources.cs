namespace Evvovik.VolumeAdjustment.Resources.Properties
{
    /// <summary>
    ///   Strongly-typed access to the volume adjustment strings of Resources.resx.
    /// </summary>
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Evvovik.VolumeAdjustment.Resources.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string Axial
        {
            get { return ResourceManager.GetString("Axial", resourceCulture); }
        }

        public static string Description
        {
            get { return ResourceManager.GetString("Description", resourceCulture); }
        }

        public static string HelpTitle
        {
            get { return ResourceManager.GetString("HelpTitle", resourceCulture); }
        }

        public static string Title_TiltHeadToolbar
        {
            get { return ResourceManager.GetString("Title_TiltHeadToolbar", resourceCulture); }
        }

        public static string ToolTip_DisabledOpenPanoramaCurveEditorCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_DisabledOpenPanoramaCurveEditorCommandWidget", resourceCulture); }
        }

        public static string ToolTip_EnabledOpenPanoramaCurveEditorCommandWidget
        {
            get { return ResourceManager.GetString("ToolTip_EnabledOpenPanoramaCurveEditorCommandWidget", resourceCulture); }
        }
    }
}
