namespace Evvovik.SettingsManagement.Resources.Properties {
    /// <summary>
    ///   Strongly-typed access to the strings of Resources.resx (base name
    ///   Evvovik.SettingsManagement.Resources.Properties.Resources), through <see cref="Manager.Instance"/>.
    /// </summary>
    public class Resources {

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                return Manager.Instance;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string AllClients {
            get {
                return ResourceManager.GetString("AllClients", resourceCulture);
            }
        }

        public static string GenericInterfaceRestartMessage {
            get {
                return ResourceManager.GetString("GenericInterfaceRestartMessage", resourceCulture);
            }
        }

        public static string RestartRequiredMessage {
            get {
                return ResourceManager.GetString("RestartRequiredMessage", resourceCulture);
            }
        }

        public static string SettingsWorkspaceName {
            get {
                return ResourceManager.GetString("SettingsWorkspaceName", resourceCulture);
            }
        }

        public static string SidexisLinkServer {
            get {
                return ResourceManager.GetString("SidexisLinkServer", resourceCulture);
            }
        }

        public static string SidexisServer {
            get {
                return ResourceManager.GetString("SidexisServer", resourceCulture);
            }
        }
    }
}
