// Stand-in for Android's SharedPreferences storage: a named string map kept as a JSON file under
// <personal folder>/shared_prefs/, read on every access (so each device process sees its own $HOME).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Android.Content
{
    internal sealed class SharedPreferencesFile
    {
        static readonly object fileLock = new object();
        readonly string name;

        public SharedPreferencesFile(string name)
        {
            this.name = name;
        }

        string FilePath => Path.Combine(Android.App.AppPackage.PersonalFolder, "shared_prefs", name + ".json");

        Dictionary<string, string> Read()
        {
            var path = FilePath;
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        void Write(Dictionary<string, string> values)
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var temp = path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(values, Formatting.Indented));
            File.Move(temp, path, true);
        }

        public string Get(string key)
        {
            lock (fileLock)
                return Read().TryGetValue(key, out var value) ? value : null;
        }

        public void Put(string key, string value)
        {
            lock (fileLock)
            {
                var values = Read();
                values[key] = value;
                Write(values);
            }
        }

        public bool Remove(string key)
        {
            lock (fileLock)
            {
                var values = Read();
                if (!values.Remove(key))
                    return false;
                Write(values);
                return true;
            }
        }
    }
}
