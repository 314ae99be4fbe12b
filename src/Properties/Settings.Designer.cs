namespace ElriBex.PrologTracer.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0" +
        ".0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-l reruncommand")]
        public string Proleg_CommandLineArguments {
            get {
                return ((string)(this["Proleg_CommandLineArguments"]));
            }
            set {
                this["Proleg_CommandLineArguments"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Proleg_WorkingDirectory {
            get {
                return ((string)(this["Proleg_WorkingDirectory"]));
            }
            set {
                this["Proleg_WorkingDirectory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Proleg_HeaderFile {
            get {
                return ((string)(this["Proleg_HeaderFile"]));
            }
            set {
                this["Proleg_HeaderFile"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Proleg_ModifiedFile {
            get {
                return ((string)(this["Proleg_ModifiedFile"]));
            }
            set {
                this["Proleg_ModifiedFile"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Proleg_ResultFile {
            get {
                return ((string)(this["Proleg_ResultFile"]));
            }
            set {
                this["Proleg_ResultFile"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\Program Files\\swipl\\bin\\swipl.exe")]
        public string Proleg_Swipl {
            get {
                return ((string)(this["Proleg_Swipl"]));
            }
            set {
                this["Proleg_Swipl"] = value;
            }
        }
    }
}
