/*
 * Tests check which screen the app opens on when signed out and when signed in. The first test
 * drives a scripted session through Phone.Start and checks each screen's text. The second runs the
 * example app twice as separate processes that share one storage folder and one data file, so a
 * bookmark saved in the first run must appear in the second.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ClinicalGuidelines.Tests
{
    public class StartTests
    {
        [Fact]
        public void SignedOutTheAppOpensOnTheLoginPageAndBackShowsHome()
        {
            var screens = Phone.Start("back", "menu", "2");
            // Screens are separated by "\n== ", so parts[n] holds the text of the n-th screen
            // shown.
            var parts = screens.Split("\n== ");

            Assert.Contains("(loginheader)\n[1] Login with AAD", parts[0]);
            Assert.Contains("[1] search: \nCLINICAL GUIDELINES\nExample Medical Society Clinical Guidelines", parts[1]);
            Assert.DoesNotContain("homeiconblue", parts[1]);
            Assert.Contains("menu\n[1] HOME\n[2] BOOKMARKS\n[3] PRIVACY AND LEGAL\n[4] SEND FEEDBACK\n[5] LOG OUT\nVersion ", parts[2]);
            Assert.Equal("Bookmarks\nYou currently have no bookmarks saved.\n[1] homeiconblue\n", parts[3]);
        }

        [Fact]
        public void StartedAgainSignedInTheAppOpensOnHomeWithTheUsersBookmarks()
        {
            using var service = Phone.SignInService("6006", "member");
            // Both runs share the storage folder and the data file, which is how the bookmark
            // carries over between them; copying firestore.json leaves the fixture itself
            // unchanged.
            var storage = Directory.CreateTempSubdirectory().FullName;
            var data = Path.GetTempFileName();
            File.Copy("firestore.json", data, true);

            // the built example as its own process, as a phone starts the app anew (the tests' runtime files resolve its references here)
            string StartTheExample(string input)
            {
                var start = new ProcessStartInfo("dotnet", "exec --runtimeconfig ClinicalGuidelines.Tests.runtimeconfig.json --depsfile ClinicalGuidelines.Tests.deps.json ClinicalGuidelines.Example.dll") { RedirectStandardInput = true, RedirectStandardOutput = true };
                start.Environment["DEVICE_STORAGE"] = storage;
                start.Environment["FIRESTORE_DATA"] = data;
                using var example = Process.Start(start);
                example.StandardInput.Write(input);
                // Closing input ends the script, and ReadToEnd returns only after the process
                // closes its output.
                example.StandardInput.Close();
                // Removing "\r" lets the assertions match on platforms that use CRLF line endings.
                return example.StandardOutput.ReadToEnd().Replace("\r", "");
            }

            Assert.EndsWith("[4] bookmarkiconbluefilled\n", StartTheExample("1\n2\n1\n2\n4\n"));
            // In the second run, menu item 2 opens Bookmarks and 1 opens the first saved bookmark.
            var screens = StartTheExample("menu\n2\n1\n").Split("\n== ");

            // The first screen has no preceding newline, so it keeps its "== " header.
            Assert.StartsWith("== HOME\n", screens[0]);
            Assert.Contains("# Content Bookmarks\n[1] Cardiology > Heart Failure\n", screens[2]);
            Assert.StartsWith("Treatment - Treatment of Heart Failure", screens[3]);
        }
    }
}
