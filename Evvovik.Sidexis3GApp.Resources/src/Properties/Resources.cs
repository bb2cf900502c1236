namespace Evvovik.Sidexis3GApp.Resources.Properties
{
    /// <summary>
    ///   Strongly-typed access to the application strings of Resources.resx.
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
                    resourceMan = new global::System.Resources.ResourceManager("Evvovik.Sidexis3GApp.Resources.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AdditionalSupportLink
        {
            get { return ResourceManager.GetString("AdditionalSupportLink", resourceCulture); }
        }

        public static string CloseApplicationTitle
        {
            get { return ResourceManager.GetString("CloseApplicationTitle", resourceCulture); }
        }

        public static string CopyrightAboutDialog
        {
            get { return ResourceManager.GetString("CopyrightAboutDialog", resourceCulture); }
        }

        public static string ExaminationPhaseName
        {
            get { return ResourceManager.GetString("ExaminationPhaseName", resourceCulture); }
        }

        public static string ExposurePhaseName
        {
            get { return ResourceManager.GetString("ExposurePhaseName", resourceCulture); }
        }

        public static string HelpTitle
        {
            get { return ResourceManager.GetString("HelpTitle", resourceCulture); }
        }

        public static string HomePhaseName
        {
            get { return ResourceManager.GetString("HomePhaseName", resourceCulture); }
        }

        public static string NoConnection_Shutdown
        {
            get { return ResourceManager.GetString("NoConnection_Shutdown", resourceCulture); }
        }

        public static string Notifications_Connected
        {
            get { return ResourceManager.GetString("Notifications_Connected", resourceCulture); }
        }

        public static string Notifications_Connecting
        {
            get { return ResourceManager.GetString("Notifications_Connecting", resourceCulture); }
        }

        public static string Notifications_Disconnected
        {
            get { return ResourceManager.GetString("Notifications_Disconnected", resourceCulture); }
        }

        public static string Notifications_Warning
        {
            get { return ResourceManager.GetString("Notifications_Warning", resourceCulture); }
        }

        public static string OutputPhaseName
        {
            get { return ResourceManager.GetString("OutputPhaseName", resourceCulture); }
        }

        public static string PatientPhaseName
        {
            get { return ResourceManager.GetString("PatientPhaseName", resourceCulture); }
        }

        public static string PresentationSettingsChangedMessage
        {
            get { return ResourceManager.GetString("PresentationSettingsChangedMessage", resourceCulture); }
        }

        public static string ProductTypeDemo
        {
            get { return ResourceManager.GetString("ProductTypeDemo", resourceCulture); }
        }

        public static string ProductTypeFull
        {
            get { return ResourceManager.GetString("ProductTypeFull", resourceCulture); }
        }

        public static string ProductTypeUpdate
        {
            get { return ResourceManager.GetString("ProductTypeUpdate", resourceCulture); }
        }

        public static string ProductTypeUpgrade
        {
            get { return ResourceManager.GetString("ProductTypeUpgrade", resourceCulture); }
        }

        public static string ProductTypeViewer
        {
            get { return ResourceManager.GetString("ProductTypeViewer", resourceCulture); }
        }

        public static string QuickGuideTitle
        {
            get { return ResourceManager.GetString("QuickGuideTitle", resourceCulture); }
        }

        public static string RemoteService
        {
            get { return ResourceManager.GetString("RemoteService", resourceCulture); }
        }

        public static string SidexisServer_Connected
        {
            get { return ResourceManager.GetString("SidexisServer_Connected", resourceCulture); }
        }

        public static string SidexisServer_Connecting
        {
            get { return ResourceManager.GetString("SidexisServer_Connecting", resourceCulture); }
        }

        public static string SidexisServer_Error
        {
            get { return ResourceManager.GetString("SidexisServer_Error", resourceCulture); }
        }

        public static string Tooltip_AppClose
        {
            get { return ResourceManager.GetString("Tooltip_AppClose", resourceCulture); }
        }

        public static string Tooltip_WindowMode
        {
            get { return ResourceManager.GetString("Tooltip_WindowMode", resourceCulture); }
        }

        public static string WindowModeToggleTitle
        {
            get { return ResourceManager.GetString("WindowModeToggleTitle", resourceCulture); }
        }
    }
}
