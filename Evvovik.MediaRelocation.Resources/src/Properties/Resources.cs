namespace Evvovik.MediaRelocation.Resources.Properties
{
    /// <summary>
    ///   Strongly-typed access to the media relocation strings of Resources.resx.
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
                    resourceMan = new global::System.Resources.ResourceManager("Evvovik.MediaRelocation.Resources.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string CheckOutsourcingFileAccessMessage
        {
            get { return ResourceManager.GetString("CheckOutsourcingFileAccessMessage", resourceCulture); }
        }

        public static string MigrationProgressLongMessage
        {
            get { return ResourceManager.GetString("MigrationProgressLongMessage", resourceCulture); }
        }

        public static string MigrationProgressMessage
        {
            get { return ResourceManager.GetString("MigrationProgressMessage", resourceCulture); }
        }

        public static string RelocatingDirectoryMessage
        {
            get { return ResourceManager.GetString("RelocatingDirectoryMessage", resourceCulture); }
        }

        public static string RelocatingFileMessage
        {
            get { return ResourceManager.GetString("RelocatingFileMessage", resourceCulture); }
        }

        public static string RelocationProgressMessage
        {
            get { return ResourceManager.GetString("RelocationProgressMessage", resourceCulture); }
        }
    }
}
