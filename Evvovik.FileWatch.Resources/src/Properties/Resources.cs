namespace Evvovik.FileWatch.Resources.Properties
{
    /// <summary>
    ///   Texts of the directory monitoring settings, read from Resources.resx.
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
                    resourceMan = new global::System.Resources.ResourceManager("Evvovik.FileWatch.Resources.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string FileWatcherCategoryName
        {
            get { return ResourceManager.GetString("FileWatcherCategoryName", resourceCulture); }
        }

        public static string HelpTitle
        {
            get { return ResourceManager.GetString("HelpTitle", resourceCulture); }
        }

        public static string Undefined
        {
            get { return ResourceManager.GetString("Undefined", resourceCulture); }
        }

        public static string ValidationNameEmpty
        {
            get { return ResourceManager.GetString("ValidationNameEmpty", resourceCulture); }
        }

        public static string ValidationNameNotUnique
        {
            get { return ResourceManager.GetString("ValidationNameNotUnique", resourceCulture); }
        }

        public static string ValidationDirectoryEmpty
        {
            get { return ResourceManager.GetString("ValidationDirectoryEmpty", resourceCulture); }
        }

        public static string ValidationDirectoryNotFound
        {
            get { return ResourceManager.GetString("ValidationDirectoryNotFound", resourceCulture); }
        }

        public static string ValidationDirectoryNotUnique
        {
            get { return ResourceManager.GetString("ValidationDirectoryNotUnique", resourceCulture); }
        }

        public static string ValidationNoFileExtensions
        {
            get { return ResourceManager.GetString("ValidationNoFileExtensions", resourceCulture); }
        }
    }
}
