// Stand-in for Xamarin.Essentials.Launcher: prints the URL the device would hand to another app.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task<bool> CanOpenAsync(string uri)
        {
            return Task.FromResult(Uri.TryCreate(uri, UriKind.Absolute, out _));
        }

        public static Task OpenAsync(string uri)
        {
            Console.Out.WriteLine("> launcher: " + uri);
            return Task.CompletedTask;
        }
    }
}
