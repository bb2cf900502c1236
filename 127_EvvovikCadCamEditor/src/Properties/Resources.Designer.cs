namespace Evvovik.CadCamEditor.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evvovik.CadCamEditor.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string ComboBox_Unspecified_GhostText {
            get {
                return ResourceManager.GetString("ComboBox_Unspecified_GhostText", resourceCulture);
            }
        }
        
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        public static string EditorTitle_Import {
            get {
                return ResourceManager.GetString("EditorTitle_Import", resourceCulture);
            }
        }
        
        public static string EditorTitle_Lightdesk {
            get {
                return ResourceManager.GetString("EditorTitle_Lightdesk", resourceCulture);
            }
        }
        
        public static string FlipNormals_Swap {
            get {
                return ResourceManager.GetString("FlipNormals_Swap", resourceCulture);
            }
        }
        
        public static string ListHeader_Importflag {
            get {
                return ResourceManager.GetString("ListHeader_Importflag", resourceCulture);
            }
        }
        
        public static string ListHeader_MeshDescriptors {
            get {
                return ResourceManager.GetString("ListHeader_MeshDescriptors", resourceCulture);
            }
        }
        
        public static string ListHeader_Visibility {
            get {
                return ResourceManager.GetString("ListHeader_Visibility", resourceCulture);
            }
        }
        
        public static string MeshListHelpImport {
            get {
                return ResourceManager.GetString("MeshListHelpImport", resourceCulture);
            }
        }
        
        public static string MeshListHelpTitle {
            get {
                return ResourceManager.GetString("MeshListHelpTitle", resourceCulture);
            }
        }

        public static string RotationButtonsHelpText {
            get {
                return ResourceManager.GetString("RotationButtonsHelpText", resourceCulture);
            }
        }

        public static string RotationControlHelpTitle {
            get {
                return ResourceManager.GetString("RotationControlHelpTitle", resourceCulture);
            }
        }

        public static string swapNormals_Text {
            get {
                return ResourceManager.GetString("swapNormals_Text", resourceCulture);
            }
        }

        public static string Txt_Others {
            get {
                return ResourceManager.GetString("Txt_Others", resourceCulture);
            }
        }

        public static string ValidationWarning_LabelDuplicates {
            get {
                return ResourceManager.GetString("ValidationWarning_LabelDuplicates", resourceCulture);
            }
        }
        
        public static string ValidationWarning_LabelsNotSet {
            get {
                return ResourceManager.GetString("ValidationWarning_LabelsNotSet", resourceCulture);
            }
        }
        
        public static string ValidationWarning_NoAcceptedMeshes {
            get {
                return ResourceManager.GetString("ValidationWarning_NoAcceptedMeshes", resourceCulture);
            }
        }
    }
}
