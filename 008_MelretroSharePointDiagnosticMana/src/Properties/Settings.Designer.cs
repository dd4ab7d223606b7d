namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole.Properties {
    
    
    /// <summary>
    /// The console's user settings: window state, live refresh, alert list size and the collection
    /// service it connects to. Defaults come from the userSettings section of the app.config.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int MainFormWindowState {
            get {
                return ((int)(this["MainFormWindowState"]));
            }
            set {
                this["MainFormWindowState"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000, 750")]
        public global::System.Drawing.Size MainFormWindowSize {
            get {
                return ((global::System.Drawing.Size)(this["MainFormWindowSize"]));
            }
            set {
                this["MainFormWindowSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool liveRefreshEnabled {
            get {
                return ((bool)(this["liveRefreshEnabled"]));
            }
            set {
                this["liveRefreshEnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public int liveRefreshInterval {
            get {
                return ((int)(this["liveRefreshInterval"]));
            }
            set {
                this["liveRefreshInterval"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1500")]
        public int maximumAlertsDisplayed {
            get {
                return ((int)(this["maximumAlertsDisplayed"]));
            }
            set {
                this["maximumAlertsDisplayed"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool keepServerState {
            get {
                return ((bool)(this["keepServerState"]));
            }
            set {
                this["keepServerState"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("localhost")]
        public string managementService {
            get {
                return ((string)(this["managementService"]));
            }
            set {
                this["managementService"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5292")]
        public int managementServicePortSecure {
            get {
                return ((int)(this["managementServicePortSecure"]));
            }
            set {
                this["managementServicePortSecure"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int liveGraphPointsInitial {
            get {
                return ((int)(this["liveGraphPointsInitial"]));
            }
            set {
                this["liveGraphPointsInitial"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("40")]
        public int liveGraphPointsMax {
            get {
                return ((int)(this["liveGraphPointsMax"]));
            }
            set {
                this["liveGraphPointsMax"] = value;
            }
        }
    }
}
