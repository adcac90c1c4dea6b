// Stand-in for Android's android.os: Bundle (a string map) and Build.VERSION (this device runs API 28).
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> values;

        public Bundle()
        {
            values = new Dictionary<string, string>();
        }

        public Bundle(Bundle other)
        {
            values = new Dictionary<string, string>(other.values);
        }

        public void PutString(string key, string value) => values[key] = value;

        /// <summary>Null when the key is missing, as on Android.</summary>
        public string GetString(string key) => values.TryGetValue(key, out var value) ? value : null;

        public bool ContainsKey(string key) => values.ContainsKey(key);

        public ICollection<string> KeySet() => new List<string>(values.Keys);
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        OMr1 = 27,
        P = 28,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }
}
