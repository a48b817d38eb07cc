// Stand-in for Xamarin.Essentials.Browser: prints the URL the device would open.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            Console.Out.WriteLine("> browser: " + uri);
            return Task.CompletedTask;
        }
    }
}
