// Replacement for the Plugin.Settings package: string settings kept in the app's shared preferences file under the
// personal folder (read on every access).
using Android.Content;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool AddOrUpdateValue(string key, string value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();
    }

    internal sealed class SettingsImplementation : ISettings
    {
        readonly SharedPreferencesFile preferences = new SharedPreferencesFile("Plugin.Settings");

        public string GetValueOrDefault(string key, string defaultValue)
        {
            return preferences.Get(key) ?? defaultValue;
        }

        public bool AddOrUpdateValue(string key, string value)
        {
            preferences.Put(key, value);
            return true;
        }
    }
}
