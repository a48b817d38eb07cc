// Stand-in for Xamarin.Essentials.Preferences: the device's key/value settings, kept in memory, or between starts in a file under the folder named by DEVICE_STORAGE.
using System.Collections.Generic;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly Dictionary<string, object> values = Load();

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
            // A null value is stored under the key here, so Get then returns null rather than the
            // default; Xamarin.Essentials on Android removes the key instead.
            values[key] = value;
            Save();
        }

        public static void Set(string key, bool value)
        {
            values[key] = value;
            Save();
        }

        public static void Clear()
        {
            values.Clear();
            Save();
        }

        private static Dictionary<string, object> Load()
        {
            var loaded = new Dictionary<string, object>();
            var text = DeviceStorage.Read("preferences.json");
            if (text != null)
            {
                using (var json = JsonDocument.Parse(text))
                {
                    foreach (var value in json.RootElement.EnumerateObject())
                    {
                        loaded[value.Name] = value.Value.ValueKind is JsonValueKind.True or JsonValueKind.False ? value.Value.GetBoolean() : value.Value.GetString();
                    }
                }
            }
            return loaded;
        }

        private static void Save()
        {
            DeviceStorage.Write("preferences.json", values);
        }
    }
}
