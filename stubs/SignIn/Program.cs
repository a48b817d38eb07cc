// Stand-in for the sign-in service's host: runs SignInService for the user file given as the first argument.
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace SignIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0 || args[0].StartsWith("-"))
            {
                Console.Error.WriteLine("usage: SignIn <user.json> [--urls http://127.0.0.1:5055]");
                return 2;
            }

            var settings = new ConfigurationBuilder().AddCommandLine(args).Build();
            var url = settings["urls"] ?? "http://127.0.0.1:5055";

            var app = SignInService.Start(args[0], url);
            Console.Out.WriteLine("SignIn service listening on " + url);
            app.WaitForShutdown();
            return 0;
        }
    }
}
