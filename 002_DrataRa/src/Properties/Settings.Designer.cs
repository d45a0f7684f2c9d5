namespace DrataRa.Properties {
    // The last Bluetooth device the user connected, kept between runs (user scope).
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BluetoothDeviceAddress {
            get {
                return ((string)(this["BluetoothDeviceAddress"]));
            }
            set {
                this["BluetoothDeviceAddress"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CommunicationTypeDefault {
            get {
                return ((string)(this["CommunicationTypeDefault"]));
            }
            set {
                this["CommunicationTypeDefault"] = value;
            }
        }
    }
}
