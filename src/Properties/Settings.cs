/*
 * Holds one shared application-settings object, wrapped by ApplicationSettingsBase.Synchronized so
 * its property access is synchronized across threads, and hands it out through Default.
 */
using System.Configuration;
using System.Windows;
using System.Windows.Threading;

namespace UsbCharge.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Built once when the class is first used, so every read of Default returns this same
        /// object.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }
    }
}
