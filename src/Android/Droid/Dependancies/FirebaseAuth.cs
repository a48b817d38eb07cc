/*
 * Android implementation of IFirebaseAuth. Signed-in state comes straight from the Firebase SDK's
 * current user, while the profile lives in the User property. The constructor rebuilds User from
 * Preferences and SecureStorage, and CustomSignInCompleteListener fills it after a new sign-in.
 * SignOut undoes both the SDK session and the stored data.
 */
using ClinicalGuidelines.Delegates;
using ClinicalGuidelines.Interfaces;
using ClinicalGuidelines.Models;
using Firebase.Auth;
using Xamarin.Essentials;

namespace ClinicalGuidelines.Droid.Dependancies
{
    public class FirebaseAuth : IFirebaseAuth
    {
        public GuidelinesUser User { get; set; }

        public bool IsSignedIn
        {
            get
            {
                return GetSignedInStatus();
            }
        }

        public FirebaseAuth()
        {
            // Missing preference or token values come back as empty strings. The token reads block
            // on the SecureStorage tasks until they complete.
            if (IsSignedIn)
            {
                User = new GuidelinesUser
                {
                    AptifyUserId = Preferences.Get(nameof(GuidelinesUser.AptifyUserId), string.Empty),
                    FirstName = Preferences.Get(nameof(GuidelinesUser.FirstName), string.Empty),
                    LastName = Preferences.Get(nameof(GuidelinesUser.LastName), string.Empty),
                    Suffix = Preferences.Get(nameof(GuidelinesUser.Suffix), string.Empty),
                    Credentials = Preferences.Get(nameof(GuidelinesUser.Credentials), string.Empty),
                    MemberType = Preferences.Get(nameof(GuidelinesUser.MemberType), string.Empty),
                    MemberCategory = Preferences.Get(nameof(GuidelinesUser.MemberCategory), string.Empty),
                    IdentityRefreshToken = SecureStorage.GetAsync(nameof(GuidelinesUser.IdentityRefreshToken)).Result ?? string.Empty,
                    FirestoreRefreshToken = SecureStorage.GetAsync(nameof(GuidelinesUser.FirestoreRefreshToken)).Result ?? string.Empty,
                };
            }
        }

        /// <summary>
        /// With a user, this starts an asynchronous sign-in that uses FirestoreRefreshToken as the
        /// custom token and leaves completion to the listener. The return value is read straight
        /// away, so it shows the state before that sign-in has finished. With null, it only reports
        /// the current state.
        /// </summary>
        public bool SignIn(LoginCompleteHandler handler, GuidelinesUser user = null)
        {
            if (user != null)
            {
                Firebase.Auth.FirebaseAuth.Instance.SignInWithCustomToken(user.FirestoreRefreshToken).AddOnCompleteListener(
                new CustomSignInCompleteListener(this, user, handler));
            }

            // True only when the SDK has a current user whose Uid is not blank.
            return !string.IsNullOrWhiteSpace(Firebase.Auth.FirebaseAuth.Instance.CurrentUser?.Uid);
        }

        public bool SignOut()
        {
            try
            {
                Firebase.Auth.FirebaseAuth.Instance.SignOut();
                App.FirestoreDB.StopBookmarkListener();
                User = null;
                // Clears every stored preference and secure value, not just the user keys.
                Preferences.Clear();
                SecureStorage.RemoveAll();
                return true;
            }
            catch (System.Exception)
            {
                // An exception at any step skips the steps after it, so the sign-out can be left
                // half done.
                return false;
            }
        }

        private bool GetSignedInStatus()
        {
            return Firebase.Auth.FirebaseAuth.Instance.CurrentUser != null;
        }
    }
}
