// Stand-in for the sign-in service's host: runs SignInService for the user file given as the first argument, on the URL given second.
using System;
using Microsoft.Extensions.Hosting;

namespace SignIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var url = args.Length > 1 ? args[1] : "http://127.0.0.1:5055";
            var app = SignInService.Start(args[0], url);
            Console.WriteLine("SignIn service listening on " + url);
            app.WaitForShutdown();
        }
    }
}
