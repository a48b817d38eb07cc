// Stand-in for Xamarin.Essentials.Preferences: the device's key/value settings, kept in memory.
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static string Get(string key, string defaultValue)
        {
            lock (values)
            {
                return values.TryGetValue(key, out var value) && value is string text ? text : defaultValue;
            }
        }

        public static bool Get(string key, bool defaultValue)
        {
            lock (values)
            {
                return values.TryGetValue(key, out var value) && value is bool flag ? flag : defaultValue;
            }
        }

        public static void Set(string key, string value)
        {
            lock (values)
            {
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
            }
        }

        public static void Set(string key, bool value)
        {
            lock (values)
            {
                values[key] = value;
            }
        }

        public static void Clear()
        {
            lock (values)
            {
                values.Clear();
            }
        }
    }
}
