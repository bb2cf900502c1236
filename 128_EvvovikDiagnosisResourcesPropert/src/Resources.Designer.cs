namespace Evvovik.Diagnosis.Resources.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Evvovik.Diagnosis.Resources.Properties.Resources", typeof(Resources).Assembly);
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
        
        public static string Blank {
            get {
                return ResourceManager.GetString("Blank", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_0 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_0", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_1 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_1", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_10 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_10", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_11 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_11", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_12 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_12", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_13 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_13", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_14 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_14", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_15 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_15", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_16 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_16", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_17 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_17", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_18 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_18", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_19 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_19", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_2 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_2", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_20 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_20", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_21 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_21", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_22 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_22", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_23 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_23", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_24 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_24", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_25 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_25", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_26 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_26", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_27 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_27", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_28 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_28", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_29 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_29", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_3 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_3", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_30 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_30", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_31 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_31", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_32 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_32", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_33 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_33", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_34 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_34", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_4 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_4", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_5 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_5", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_6 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_6", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_7 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_7", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_8 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_8", resourceCulture);
            }
        }
        
        public static string Button_TextSnippet_9 {
            get {
                return ResourceManager.GetString("Button_TextSnippet_9", resourceCulture);
            }
        }
        
        public static string ButtonText_More {
            get {
                return ResourceManager.GetString("ButtonText_More", resourceCulture);
            }
        }
        
        public static string Finding {
            get {
                return ResourceManager.GetString("Finding", resourceCulture);
            }
        }
        
        public static string FindingsNotEditableDueToHeldLock {
            get {
                return ResourceManager.GetString("FindingsNotEditableDueToHeldLock", resourceCulture);
            }
        }
        
        public static string HeaderFindings {
            get {
                return ResourceManager.GetString("HeaderFindings", resourceCulture);
            }
        }
        
        public static string HeaderIndication {
            get {
                return ResourceManager.GetString("HeaderIndication", resourceCulture);
            }
        }
        
        public static string HeaderNewFinding {
            get {
                return ResourceManager.GetString("HeaderNewFinding", resourceCulture);
            }
        }
        
        public static string HeaderRegion {
            get {
                return ResourceManager.GetString("HeaderRegion", resourceCulture);
            }
        }
        
        public static string Label_MixedDention {
            get {
                return ResourceManager.GetString("Label_MixedDention", resourceCulture);
            }
        }
        
        public static string Label_PermanentDention {
            get {
                return ResourceManager.GetString("Label_PermanentDention", resourceCulture);
            }
        }
        
        public static string Pregnant {
            get {
                return ResourceManager.GetString("Pregnant", resourceCulture);
            }
        }
        
        public static string TextSnippet_0 {
            get {
                return ResourceManager.GetString("TextSnippet_0", resourceCulture);
            }
        }
        
        public static string TextSnippet_1 {
            get {
                return ResourceManager.GetString("TextSnippet_1", resourceCulture);
            }
        }
        
        public static string TextSnippet_10 {
            get {
                return ResourceManager.GetString("TextSnippet_10", resourceCulture);
            }
        }
        
        public static string TextSnippet_11 {
            get {
                return ResourceManager.GetString("TextSnippet_11", resourceCulture);
            }
        }
        
        public static string TextSnippet_12 {
            get {
                return ResourceManager.GetString("TextSnippet_12", resourceCulture);
            }
        }
        
        public static string TextSnippet_13 {
            get {
                return ResourceManager.GetString("TextSnippet_13", resourceCulture);
            }
        }
        
        public static string TextSnippet_14 {
            get {
                return ResourceManager.GetString("TextSnippet_14", resourceCulture);
            }
        }
        
        public static string TextSnippet_15 {
            get {
                return ResourceManager.GetString("TextSnippet_15", resourceCulture);
            }
        }
        
        public static string TextSnippet_16 {
            get {
                return ResourceManager.GetString("TextSnippet_16", resourceCulture);
            }
        }
        
        public static string TextSnippet_17 {
            get {
                return ResourceManager.GetString("TextSnippet_17", resourceCulture);
            }
        }
        
        public static string TextSnippet_18 {
            get {
                return ResourceManager.GetString("TextSnippet_18", resourceCulture);
            }
        }
        
        public static string TextSnippet_19 {
            get {
                return ResourceManager.GetString("TextSnippet_19", resourceCulture);
            }
        }
        
        public static string TextSnippet_2 {
            get {
                return ResourceManager.GetString("TextSnippet_2", resourceCulture);
            }
        }
        
        public static string TextSnippet_20 {
            get {
                return ResourceManager.GetString("TextSnippet_20", resourceCulture);
            }
        }
        
        public static string TextSnippet_21 {
            get {
                return ResourceManager.GetString("TextSnippet_21", resourceCulture);
            }
        }
        
        public static string TextSnippet_22 {
            get {
                return ResourceManager.GetString("TextSnippet_22", resourceCulture);
            }
        }
        
        public static string TextSnippet_23 {
            get {
                return ResourceManager.GetString("TextSnippet_23", resourceCulture);
            }
        }
        
        public static string TextSnippet_24 {
            get {
                return ResourceManager.GetString("TextSnippet_24", resourceCulture);
            }
        }
        
        public static string TextSnippet_25 {
            get {
                return ResourceManager.GetString("TextSnippet_25", resourceCulture);
            }
        }
        
        public static string TextSnippet_26 {
            get {
                return ResourceManager.GetString("TextSnippet_26", resourceCulture);
            }
        }
        
        public static string TextSnippet_27 {
            get {
                return ResourceManager.GetString("TextSnippet_27", resourceCulture);
            }
        }
        
        public static string TextSnippet_28 {
            get {
                return ResourceManager.GetString("TextSnippet_28", resourceCulture);
            }
        }
        
        public static string TextSnippet_29 {
            get {
                return ResourceManager.GetString("TextSnippet_29", resourceCulture);
            }
        }
        
        public static string TextSnippet_3 {
            get {
                return ResourceManager.GetString("TextSnippet_3", resourceCulture);
            }
        }
        
        public static string TextSnippet_30 {
            get {
                return ResourceManager.GetString("TextSnippet_30", resourceCulture);
            }
        }
        
        public static string TextSnippet_31 {
            get {
                return ResourceManager.GetString("TextSnippet_31", resourceCulture);
            }
        }
        
        public static string TextSnippet_32 {
            get {
                return ResourceManager.GetString("TextSnippet_32", resourceCulture);
            }
        }
        
        public static string TextSnippet_33 {
            get {
                return ResourceManager.GetString("TextSnippet_33", resourceCulture);
            }
        }
        
        public static string TextSnippet_34 {
            get {
                return ResourceManager.GetString("TextSnippet_34", resourceCulture);
            }
        }
        
        public static string TextSnippet_4 {
            get {
                return ResourceManager.GetString("TextSnippet_4", resourceCulture);
            }
        }
        
        public static string TextSnippet_5 {
            get {
                return ResourceManager.GetString("TextSnippet_5", resourceCulture);
            }
        }
        
        public static string TextSnippet_6 {
            get {
                return ResourceManager.GetString("TextSnippet_6", resourceCulture);
            }
        }
        
        public static string TextSnippet_7 {
            get {
                return ResourceManager.GetString("TextSnippet_7", resourceCulture);
            }
        }
        
        public static string TextSnippet_8 {
            get {
                return ResourceManager.GetString("TextSnippet_8", resourceCulture);
            }
        }
        
        public static string TextSnippet_9 {
            get {
                return ResourceManager.GetString("TextSnippet_9", resourceCulture);
            }
        }
        
        public static string ToolbarTitle {
            get {
                return ResourceManager.GetString("ToolbarTitle", resourceCulture);
            }
        }
        
        public static string ToolTipAddButton {
            get {
                return ResourceManager.GetString("ToolTipAddButton", resourceCulture);
            }
        }
        
        public static string ToolTipNavigateToButton {
            get {
                return ResourceManager.GetString("ToolTipNavigateToButton", resourceCulture);
            }
        }
        
        public static string ToolTipRemoveButton {
            get {
                return ResourceManager.GetString("ToolTipRemoveButton", resourceCulture);
            }
        }
    }
}
