namespace Evvovik.MediaManagement.Resources.Properties
{
    /// <summary>
    ///   Key gestures of the media management commands, read from Shortcuts.resx.
    /// </summary>
    public class Shortcuts
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Shortcuts()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Evvovik.MediaManagement.Resources.Properties.Shortcuts", typeof(Shortcuts).Assembly);
                }

                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string MediaGalery_Shortcut
        {
            get { return ResourceManager.GetString("MediaGalery_Shortcut", resourceCulture); }
        }
    }
}
