// Replacement for the PerpetualEngine.Storage package (SimpleStorage): a group of string values kept in its own
// shared preferences file under the personal folder (read on every access).
using Android.Content;

namespace PerpetualEngine.Storage
{
    public class SimpleStorage
    {
        readonly SharedPreferencesFile preferences;

        SimpleStorage(string groupName)
        {
            preferences = new SharedPreferencesFile("SimpleStorage." + groupName);
        }

        public static SimpleStorage EditGroup(string groupName) => new SimpleStorage(groupName);

        /// <summary>The value of key, null when missing.</summary>
        public string Get(string key) => preferences.Get(key);

        public void Put(string key, string value) => preferences.Put(key, value);

        public void Delete(string key) => preferences.Remove(key);
    }
}
