/*
 * Keeps five user-scoped values on one shared instance reached through Default. Each property
 * reads and writes the base class's string-keyed indexer, which yields the DefaultSettingValue
 * text converted to the property's type until a value is set. The tests change RunCount,
 * CheckForUpdates and LastCheck on this same instance, so values carry over from one test to the
 * next.
 */
using System;
using System.Configuration;

namespace Veltenex.Updater.Properties
{
    /// <summary>
    /// The user-scoped application settings that Update.Run reads and saves.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized returns a wrapper that locks its members for use from several threads; the
        /// cast gives back the typed properties.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int RunCount
        {
            // The key must match the property name, since the base class finds the setting by that
            // string.
            get { return (int)this["RunCount"]; }
            set { this["RunCount"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool CheckForUpdates
        {
            get { return (bool)this["CheckForUpdates"]; }
            set { this["CheckForUpdates"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool CheckForPrompted
        {
            get { return (bool)this["CheckForPrompted"]; }
            set { this["CheckForPrompted"] = value; }
        }

        /// <summary>
        /// Long past by default, so the first gated check runs.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("2000-01-01")]
        public DateTime LastCheck
        {
            get { return (DateTime)this["LastCheck"]; }
            set { this["LastCheck"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ShowError
        {
            get { return (bool)this["ShowError"]; }
            set { this["ShowError"] = value; }
        }
    }
}
