// Part of the device stand-in: the phone's storage, as files under the folder named by DEVICE_STORAGE; unset, nothing is kept between starts.
using System;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    internal static class DeviceStorage
    {
        private static readonly string folder = Environment.GetEnvironmentVariable("DEVICE_STORAGE");

        // the file's text, or null when nothing was kept
        public static string Read(string file)
        {
            return !string.IsNullOrEmpty(folder) && File.Exists(Path.Combine(folder, file)) ? File.ReadAllText(Path.Combine(folder, file)) : null;
        }

        public static void Write(string file, object values)
        {
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, file), JsonSerializer.Serialize(values));
            }
        }
    }
}
