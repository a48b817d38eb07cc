/*
 * Checks the flyout menu's legal notice link, feedback e-mail and version line, and that the home
 * button leaves no earlier page behind.
 */
using Xunit;

namespace ClinicalGuidelines.Tests
{
    public class MenuTests
    {
        [Fact]
        public void TheMenuOpensTheLegalNoticeComposesFeedbackAndShowsTheVersion()
        {
            var screens = Phone.Start("back", "menu", "3", "menu", "4");

            // Three dotted numbers, as the VersionTracking stub gives them from the entry
            // assembly's version with ToString(3).
            Assert.Matches("\nVersion \\d+\\.\\d+\\.\\d+\n", screens);
            Assert.Contains("> launcher: https://www.guidelinesorg.example/legal-notice\n== HOME", screens);
            Assert.Contains("> email: guidelines@guidelinesorg.example | Guidelines mobile app feedback\n== HOME", screens);
        }

        [Fact]
        public void TheHomeButtonReturnsHomeForGood()
        {
            // After the home button ([3] on the Treatment page), "back" still shows HOME, so the
            // pages opened before are gone.
            var screens = Phone.Start("back", "2", "1", "2", "3", "back").Split("\n== ");

            Assert.StartsWith("Treatment - Treatment of Heart Failure", screens[4]);
            Assert.StartsWith("HOME\n(backgroundswirl)", screens[5]);
            Assert.StartsWith("HOME\n(backgroundswirl)", screens[6]);
        }
    }
}
