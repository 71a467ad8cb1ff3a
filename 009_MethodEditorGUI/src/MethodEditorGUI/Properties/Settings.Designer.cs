namespace MethodEditorGUI.Properties {
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.1.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"C:\Users\Public\Documents\Taldarix\SonoLab 10\Methods")]
        public string SonoLab10MethodsDirectory {
            get {
                return ((string)(this["SonoLab10MethodsDirectory"]));
            }
            set {
                this["SonoLab10MethodsDirectory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"C:\Users\Public\Documents\Taldarix\SonoLab 10\Plate Definitions")]
        public string SonoLab10PlatesDirectory {
            get {
                return ((string)(this["SonoLab10PlatesDirectory"]));
            }
            set {
                this["SonoLab10PlatesDirectory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(".mthd")]
        public string SonoLabMethodFileExtension {
            get {
                return ((string)(this["SonoLabMethodFileExtension"]));
            }
            set {
                this["SonoLabMethodFileExtension"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(".plt")]
        public string SonoLabPlateFileExtension {
            get {
                return ((string)(this["SonoLabPlateFileExtension"]));
            }
            set {
                this["SonoLabPlateFileExtension"] = value;
            }
        }
    }
}
