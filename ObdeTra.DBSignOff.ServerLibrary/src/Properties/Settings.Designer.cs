namespace ObdeTra.DBSignOff.ServerLibrary.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Config\\ServerSettings.xml")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string ServerSettingsFilePath {
            get {
                return ((string)(this["ServerSettingsFilePath"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ProjectsDS.xml")]
        public string ProjectsDSFileName {
            get {
                return ((string)(this["ProjectsDSFileName"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{0}\\{1}\\ScriptItemsDS.xml")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string ScriptItemsDSFileName {
            get {
                return ((string)(this["ScriptItemsDSFileName"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AuthenticationDS.xml")]
        public string AuthenticationDSFileName {
            get {
                return ((string)(this["AuthenticationDSFileName"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("IpcDbSignOff")]
        public string IpcPortName {
            get {
                return ((string)(this["IpcPortName"]));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PlaceHolderDS.xml")]
        public string PlaceHolderDSFileName {
            get {
                return ((string)(this["PlaceHolderDSFileName"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DBSignOff")]
        public string WindowsServiceName {
            get {
                return ((string)(this["WindowsServiceName"]));
            }
        }
    }
}
