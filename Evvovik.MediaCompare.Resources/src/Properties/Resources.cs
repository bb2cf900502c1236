namespace Evvovik.MediaCompare.Resources.Properties
{
    /// <summary>
    ///   Texts of the media compare module, read from Resources.resx.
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
                    resourceMan = new global::System.Resources.ResourceManager("Evvovik.MediaCompare.Resources.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string ErrDisplayingMedia
        {
            get { return ResourceManager.GetString("ErrDisplayingMedia", resourceCulture); }
        }

        public static string ErrorModalTitle
        {
            get { return ResourceManager.GetString("ErrorModalTitle", resourceCulture); }
        }

        public static string FriendlyTypeName
        {
            get { return ResourceManager.GetString("FriendlyTypeName", resourceCulture); }
        }

        public static string FriendlyTypeNameWithHyphen
        {
            get { return ResourceManager.GetString("FriendlyTypeNameWithHyphen", resourceCulture); }
        }

        public static string HelpTitle
        {
            get { return ResourceManager.GetString("HelpTitle", resourceCulture); }
        }

        public static string Label_ReleaseSynchronizeViews
        {
            get { return ResourceManager.GetString("Label_ReleaseSynchronizeViews", resourceCulture); }
        }

        public static string Label_SynchronizeViews
        {
            get { return ResourceManager.GetString("Label_SynchronizeViews", resourceCulture); }
        }

        public static string MediaCompare_ErrRegistrationAlgorithmException
        {
            get { return ResourceManager.GetString("MediaCompare_ErrRegistrationAlgorithmException", resourceCulture); }
        }

        public static string MediaCompare_MsgRegistrationCancelled
        {
            get { return ResourceManager.GetString("MediaCompare_MsgRegistrationCancelled", resourceCulture); }
        }

        public static string ProgressLoadingMedia
        {
            get { return ResourceManager.GetString("ProgressLoadingMedia", resourceCulture); }
        }

        public static string Title_Toolbar
        {
            get { return ResourceManager.GetString("Title_Toolbar", resourceCulture); }
        }

        public static string Tooltip_DisabledViewInCompare
        {
            get { return ResourceManager.GetString("Tooltip_DisabledViewInCompare", resourceCulture); }
        }

        public static string Tooltip_EnabledViewInCompare
        {
            get { return ResourceManager.GetString("Tooltip_EnabledViewInCompare", resourceCulture); }
        }

        public static string Tooltip_SynchronizeViews
        {
            get { return ResourceManager.GetString("Tooltip_SynchronizeViews", resourceCulture); }
        }
    }
}
