/*
 * Checks sign-in against a local sign-in service for one user: a member passes the legal notice,
 * is stored as signed in and can log out and in again, while a token without a user, an error from
 * the user API, a non-member role and a service that is gone each leave the app signed out on the
 * login page.
 */
using System.Linq;
using System.Threading.Tasks;
using ClinicalGuidelines.Models;
using Xamarin.Essentials;
using Xunit;

namespace ClinicalGuidelines.Tests
{
    public class SignInTests
    {
        [Fact]
        public async Task AMemberIsSignedInAfterTheLegalNoticeAndCanLogOutAndInAgain()
        {
            using var service = Phone.SignInService("1001", "Member");

            // "1" presses the login button on the login page the app starts on.
            var screens = Phone.Start("1");

            Assert.Contains("! Legal Notice: Adherence to these guidelines", screens);
            Assert.StartsWith("== HOME\n(backgroundswirl)", Phone.Last(screens));
            Assert.True(App.FirebaseAuth.IsSignedIn);
            // The user id is kept in Preferences, while the refresh token must be only in
            // SecureStorage and stay empty in Preferences.
            Assert.Equal("1001", Preferences.Get("AptifyUserId", ""));
            Assert.Equal("", Preferences.Get("FirestoreRefreshToken", ""));
            Assert.NotEmpty(await SecureStorage.GetAsync("FirestoreRefreshToken"));

            // "menu" then 5 logs out, back to the login page, and the stored token must be
            // removed.
            Assert.StartsWith("== \n(loginheader)\n[1] Login with AAD", Phone.Last(Phone.Type("menu", "5")));
            Assert.False(App.FirebaseAuth.IsSignedIn);
            Assert.Null(await SecureStorage.GetAsync("FirestoreRefreshToken"));

            // Logging in again with the same service gives the same user id.
            Assert.StartsWith("== HOME", Phone.Last(Phone.Type("1")));
            Assert.Equal("1001", App.FirebaseAuth.User.AptifyUserId);
        }

        [Fact]
        public void AFirestoreTokenWithoutAUserFailsTheSignIn()
        {
            Phone.Start();
            bool? signedIn = null;

            // A refresh token that is not a valid token must report false through the callback;
            // Type with no lines runs the queued work so the callback has happened before the
            // asserts.
            App.FirebaseAuth.SignIn(success => signedIn = success, new GuidelinesUser { AptifyUserId = "1001", FirestoreRefreshToken = "no.token" });
            Phone.Type();

            Assert.False(signedIn);
            Assert.False(App.FirebaseAuth.IsSignedIn);
            Assert.Equal("", Preferences.Get("AptifyUserId", ""));
        }

        [Fact]
        public void AnErrorFromTheUserApiLeavesTheMemberSignedOutWithoutTheLegalNotice()
        {
            using var service = Phone.SignInService("1001", "member");
            // Pointing the user API at an unknown path makes the service answer with an error
            // after the sign-in itself succeeded.
            System.Environment.SetEnvironmentVariable("GUIDELINES_USER_API", service.Urls.First() + "/clinicalguidelines/unknown");

            var screens = Phone.Start("1");

            Assert.DoesNotContain("! Legal Notice", screens);
            Assert.StartsWith("== \n(loginheader)", Phone.Last(screens));
            Assert.False(App.FirebaseAuth.IsSignedIn);
        }

        [Fact]
        public void AnyoneElseGetsTheMembersOnlyAlertAndStaysOnTheLoginPage()
        {
            using var service = Phone.SignInService("2002", "guest");

            var screens = Phone.Start("1");

            // The role "guest" is not a member's, so the alert is shown and nobody is signed in.
            Assert.Contains("! Login: This app is available for Academy members only.", screens);
            Assert.StartsWith("== \n(loginheader)", Phone.Last(screens));
            Assert.False(App.FirebaseAuth.IsSignedIn);
        }

        [Fact]
        public void WithoutTheSignInServiceTheLoginPageStaysAndTheAppGoesOn()
        {
            // The empty block starts and disposes the service, so the environment variables point
            // at an address that is no longer served.
            using (Phone.SignInService("1001", "member"))
            {
            }

            var screens = Phone.Start("1", "back");

            // Cutting off the last screen makes Last return the one before it, the screen after
            // "1", still the login page.
            Assert.StartsWith("== \n(loginheader)", Phone.Last(screens.Substring(0, screens.LastIndexOf("\n== "))));
            Assert.StartsWith("== HOME", Phone.Last(screens));
            Assert.False(App.FirebaseAuth.IsSignedIn);
        }
    }
}
