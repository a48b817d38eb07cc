// Stand-in for Xamarin.Essentials.SecureStorage: on the phone the values are encrypted with a key of the Android KeyStore; here they are kept in memory, or between starts in a file of their own under the folder named by DEVICE_STORAGE.
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly Dictionary<string, string> values = DeviceStorage.Read("secure-storage.json") is string text
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(text)
            : new Dictionary<string, string>();

        public static Task<string> GetAsync(string key)
        {
            return Task.FromResult(values.TryGetValue(key, out var value) ? value : null);
        }

        /// <summary>
        /// A null value is stored here. Xamarin.Essentials throws ArgumentNullException instead.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            values[key] = value;
            Save();
            return Task.CompletedTask;
        }

        public static void RemoveAll()
        {
            values.Clear();
            Save();
        }

        private static void Save()
        {
            DeviceStorage.Write("secure-storage.json", values);
        }
    }
}
