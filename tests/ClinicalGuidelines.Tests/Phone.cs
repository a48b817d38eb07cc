using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using ClinicalGuidelines;
using ClinicalGuidelines.Example;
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
