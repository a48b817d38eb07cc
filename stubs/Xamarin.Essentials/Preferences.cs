// Stand-in for Xamarin.Essentials.Preferences: the device's key/value settings, kept in memory.
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static string Get(string key, string defaultValue)
        {
            return values.TryGetValue(key, out var value) ? (string)value : defaultValue;
        }

        public static bool Get(string key, bool defaultValue)
        {
            return values.TryGetValue(key, out var value) ? (bool)value : defaultValue;
        }

        public static void Set(string key, string value)
        {
            values[key] = value;
        }

        public static void Set(string key, bool value)
        {
            values[key] = value;
        }

        public static void Clear()
        {
            values.Clear();
        }
    }
}
