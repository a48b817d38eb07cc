/*
 * Checks bookmarks through the text screen against a sign-in service for one user: a signed-in
 * user bookmarks a content page and a calculator, finds them grouped by type on the Bookmarks
 * page, opens and deletes them, and a second user sees none of the first user's.
 */
using Xunit;

namespace ClinicalGuidelines.Tests
{
    public class BookmarkTests
    {
        [Fact]
        public void PagesAreBookmarkedListedByTypeOpenedAndRemoved()
        {
            using var service = Phone.SignInService("3003", "staff");

            // Screens[n] is the screen after the n-th line: sign in, open Cardiology, Heart
            // Failure and its Treatment page, bookmark it with [4], go back, open the calculator
            // and bookmark it with [5], then open Bookmarks from the menu and its content
            // bookmark.
            var screens = Phone.Start("1", "2", "1", "2", "4", "back", "3", "5", "menu", "2", "3").Split("\n== ");

            Assert.EndsWith("[4] bookmarkiconblue", screens[4]);
            Assert.EndsWith("[4] bookmarkiconbluefilled", screens[5]);
            Assert.EndsWith("[5] bookmarkiconbluefilled", screens[8]);
            Assert.Equal("Bookmarks\n# Calculator Bookmarks\n[1] Cardiology > Heart Failure\n[2] Delete\n# Content Bookmarks\n[3] Cardiology > Heart Failure\n[4] Delete\n[5] homeiconblue", screens[10]);
            Assert.StartsWith("Treatment - Treatment of Heart Failure", screens[11]);
            Assert.EndsWith("[4] bookmarkiconbluefilled\n", screens[11]);

            // [4] on the reopened page removes its bookmark, so going back leaves only the
            // calculator's, whose Delete ([2]) empties the list.
            Assert.EndsWith("[4] bookmarkiconblue\n", Phone.Type("4"));
            Assert.Equal("== Bookmarks\n# Calculator Bookmarks\n[1] Cardiology > Heart Failure\n[2] Delete\n[3] homeiconblue\n", Phone.Last(Phone.Type("back")));
            Assert.Equal("== Bookmarks\nYou currently have no bookmarks saved.\n[1] homeiconblue\n", Phone.Last(Phone.Type("2")));
        }

        [Fact]
        public void AnotherUserSeesNoneOfTheFirstUsersBookmarks()
        {
            using (Phone.SignInService("4004", "member"))
            {
                // Menu then 5 logs out, as SignInTests shows, so the running app is on the login
                // page, where the Type call below signs in the second user.
                Phone.Start("1", "2", "1", "2", "4", "menu", "5");
            }
            using var other = Phone.SignInService("5005", "member");

            Assert.Equal("== Bookmarks\nYou currently have no bookmarks saved.\n[1] homeiconblue\n", Phone.Last(Phone.Type("1", "menu", "2")));
        }
    }
}
