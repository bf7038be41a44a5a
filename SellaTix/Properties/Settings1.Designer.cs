namespace SellaTix.Properties
{
    using System.Configuration;

    /// <summary>
    /// Application settings of Settings1.settings; a host's configuration file may override the defaults.
    /// </summary>
    internal sealed partial class Settings1 : ApplicationSettingsBase
    {
        private static Settings1 defaultInstance = (Settings1)Synchronized(new Settings1());

        public static Settings1 Default
        {
            get { return defaultInstance; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("Peltefen Image Plugin")]
        public string appName
        {
            get { return (string)this["appName"]; }
        }

        /// <summary>
        /// Name of the AutoZoomMode the viewer starts with.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("FitToWidth")]
        public string SellaTixDefaultZoomMode
        {
            get { return (string)this["SellaTixDefaultZoomMode"]; }
        }
    }
}
