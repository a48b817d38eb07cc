/*
 * Handles the result of a Firebase custom-token sign-in started by FirebaseAuth.SignIn. On success
 * it sets the user on the FirebaseAuth instance, saves the profile fields to Preferences and both
 * refresh tokens to SecureStorage, and starts the bookmark listener. On success or failure it then
 * reports the outcome to the caller's handler.
 */
using Android.Gms.Tasks;
using ClinicalGuidelines.Delegates;
using ClinicalGuidelines.Models;
using Xamarin.Essentials;

namespace ClinicalGuidelines.Droid.Dependancies
{
    public class CustomSignInCompleteListener : Java.Lang.Object, IOnCompleteListener
    {
        LoginCompleteHandler loginHandler { get; set; }

        FirebaseAuth auth { get; set; }

        GuidelinesUser user { get; set; }

        public CustomSignInCompleteListener(FirebaseAuth _auth, GuidelinesUser _user, LoginCompleteHandler _handler)
        {
            loginHandler = _handler;
            auth = _auth;
            user = _user;
        }

        /// <summary>
        /// The handler runs only after the awaited SecureStorage writes finish, so the user is
        /// already stored when it sees true. On failure nothing is stored and the handler gets
        /// false.
        /// </summary>
        public async void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (task.IsSuccessful)
            {
                auth.User = user;
                // The keys are the property names, which are the same keys the FirebaseAuth
                // constructor reads back on a later launch.
                Preferences.Set(nameof(GuidelinesUser.AptifyUserId), user.AptifyUserId);
                Preferences.Set(nameof(GuidelinesUser.FirstName), user.FirstName);
                Preferences.Set(nameof(GuidelinesUser.LastName), user.LastName);
                Preferences.Set(nameof(GuidelinesUser.Suffix), user.Suffix);
                Preferences.Set(nameof(GuidelinesUser.Credentials), user.Credentials);
                Preferences.Set(nameof(GuidelinesUser.MemberType), user.MemberType);
                Preferences.Set(nameof(GuidelinesUser.MemberCategory), user.MemberCategory);
                await SecureStorage.SetAsync(nameof(GuidelinesUser.IdentityRefreshToken), user.IdentityRefreshToken);
                await SecureStorage.SetAsync(nameof(GuidelinesUser.FirestoreRefreshToken), user.FirestoreRefreshToken);
                App.FirestoreDB.StartBookmarkListener();
            }
            loginHandler.Invoke(task.IsSuccessful);
        }
    }
}
