// Stand-in for Xamarin.Essentials.VersionTracking: the running app's version is the entry assembly's.
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        public static string CurrentVersion
        {
            get
            {
                return Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3);
            }
        }
    }
}
