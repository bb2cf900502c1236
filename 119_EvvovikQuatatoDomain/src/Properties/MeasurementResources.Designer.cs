namespace Evvovik.Quatato.Domain.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class MeasurementResources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal MeasurementResources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((MeasurementResources.resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evvovik.Quatato.Domain.Properties.MeasurementResources", typeof(MeasurementResources).Assembly);
                    MeasurementResources.resourceMan = temp;
                }
                return MeasurementResources.resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return MeasurementResources.resourceCulture;
            }
            set {
                MeasurementResources.resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to More points required.
        /// </summary>
        internal static string MorePointsRequired {
            get {
                return ResourceManager.GetString("MorePointsRequired", resourceCulture);
            }
        }

    }
}
