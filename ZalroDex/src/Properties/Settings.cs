using System.Configuration;

namespace ZalroDex.Properties
{
    /// <summary>
    /// The menu's user settings, kept by Windows in the user's profile between runs.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings DefaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return DefaultInstance; }
        }

        /// <summary>
        /// Culture name (such as "de-DE") the menu runs in, copied from the store location; empty
        /// keeps the system's culture.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DefaultCultureOverride
        {
            get { return (string)this["DefaultCultureOverride"]; }
            set { this["DefaultCultureOverride"] = value; }
        }
    }
}
