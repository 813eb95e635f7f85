/*
 * Exposes four read-only, application-scoped string settings for the sign-off client: a client
 * settings file path, two IPC port names and a script execution log path pattern. One synchronized
 * instance is created when the type loads and is returned by Default. Each getter reads its value
 * through the ApplicationSettingsBase indexer, which falls back to the attribute default when
 * configuration supplies no value.
 */
namespace ObdeTra.DBSignOff.Client.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the instance so that every caller sharing Default goes through a
        /// thread-safe settings indexer.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Config\\ClientSettings.xml")]
        public string ClientSettingsFilePath {
            get {
                // The key comes from StringResources.GetString instead of a literal, and
                // ApplicationSettingsBase looks values up by property name, so the returned string
                // has to match a declared settings property.
                return ((string)(this[StringResources.GetString(-1782769795)]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("IpcDbSignOff")]
        public string IpcPortName {
            get {
                return ((string)(this[StringResources.GetString(-1782769896)]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ExecLog\\{0}-ExecStatus.xml")]
        public string ScriptExecutionLogPath {
            // The default holds a {0} composite-format placeholder, so this value is a pattern to
            // fill by formatting, not a finished file path.
            get {
                return ((string)(this[StringResources.GetString(-1782769878)]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("IpcDbSignOffCB")]
        public string IpcCallBackPortName {
            // There is no setter because application-scoped settings are read-only at run time.
            get {
                return ((string)(this[StringResources.GetString(-1782769975)]));
            }
        }
    }
}
