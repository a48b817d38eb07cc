using Xunit;

namespace ClinicalGuidelines.Tests
{
    public class StartTests
    {
        [Fact]
        public void SignedOutTheAppOpensOnTheLoginPageAndBackShowsHome()
        {
            var screens = Phone.Start("back", "menu", "2");
            var parts = screens.Split("\n== ");

            Assert.Contains("(loginheader)\n[1] Login with AAD", parts[0]);
            Assert.Contains("[1] search: \nCLINICAL GUIDELINES\nExample Medical Society Clinical Guidelines", parts[1]);
            Assert.DoesNotContain("homeiconblue", parts[1]);
            Assert.Contains("menu\n[1] HOME\n[2] BOOKMARKS\n[3] PRIVACY AND LEGAL\n[4] SEND FEEDBACK\n[5] LOG OUT\nVersion ", parts[2]);
            Assert.Equal("Bookmarks\nYou currently have no bookmarks saved.\n[1] homeiconblue\n", parts[3]);
        }
    }
}
