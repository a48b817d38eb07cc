using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using ClinicalGuidelines.Example;
using Microsoft.AspNetCore.Builder;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ClinicalGuidelines.Tests
{
    // the app as the host starts it, used through the text screen
    internal static class Phone
    {
        static Phone()
        {
            // the README's data, with the new sub-condition created now
            var data = JsonNode.Parse(File.ReadAllText("firestore.json"));
            data["Sections"]["heart-failure"]["CreatedDate"]["seconds"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var path = Path.GetTempFileName();
            File.WriteAllText(path, data.ToJsonString());
            Environment.SetEnvironmentVariable("FIRESTORE_DATA", path);
        }

        // starts the app signed out, types the lines and returns all that the screen showed
        public static string Start(params string[] lines)
        {
            App.FirebaseAuth?.SignOut();
            return Capture(() => Program.Run(new StringReader(string.Join("\n", lines))));
        }

        // the sign-in service for one user, and the app pointed at it
        public static WebApplication SignInService(string sub, string role)
        {
            var user = Path.GetTempFileName();
            File.WriteAllText(user, $"{{\"sub\": \"{sub}\", \"given_name\": \"Test\", \"family_name\": \"User\", \"role\": [\"{role}\"]}}");
            var service = SignIn.SignInService.Start(user, "http://127.0.0.1:0");
            var url = service.Urls.First();
            Environment.SetEnvironmentVariable("GUIDELINES_AUTHORITY", url + "/");
            Environment.SetEnvironmentVariable("GUIDELINES_USER_API", url + "/clinicalguidelines/firestoreauth");
            return service;
        }

        // the screen of the app that is running, after the lines
        public static string Type(params string[] lines)
        {
            return Capture(() => TextScreen.Run(new StringReader(string.Join("\n", lines))));
        }

        public static string Last(string screens)
        {
            return screens.Substring(screens.LastIndexOf("\n== ") + 1);
        }

        private static string Capture(Action run)
        {
            var screen = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                run();
            }
            finally
            {
                Console.SetOut(screen);
            }
            return output.ToString().Replace("\r", "");
        }
    }
}
