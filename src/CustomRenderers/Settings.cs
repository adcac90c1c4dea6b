/*
 * Reads and writes string values in the cross-platform settings store by key; a key that has never
 * been written reads back as string.Empty.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace NorreNex.CustomRenderers
{
  public static class Settings
  {
		private const string SettingsKey = "settings_key";
		static readonly string settingsDefault = string.Empty;
    
		/// <summary>
		/// Resolved on every access rather than cached, so each call goes through
		/// CrossSettings.Current.
		/// </summary>
		private static ISettings AppSettings
    {
      get
      {
				return CrossSettings.Current;
      }
    }
    
		public static string GetSetting(string requestedSetting)
		{
			return AppSettings.GetValueOrDefault(requestedSetting, settingsDefault);
		}

		public static void AddOrUpdateSetting(string settingToBeAddorUpdate, string newSettingValue)
		{
			AppSettings.AddOrUpdateValue(settingToBeAddorUpdate, newSettingValue);
		}
  }
}
