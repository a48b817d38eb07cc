/*
 * Sign-in service held by App.FirebaseAuth; FirestoreDB reads IsSignedIn and User.AptifyUserId
 * from it to set up the bookmark query.
 */
using ClinicalGuidelines.Delegates;
using ClinicalGuidelines.Models;

namespace ClinicalGuidelines.Interfaces
{
    public interface IFirebaseAuth
    {
        GuidelinesUser User { get; set; }

        bool IsSignedIn { get; }

        bool SignIn(LoginCompleteHandler handler, GuidelinesUser user = null);

        bool SignOut();
    }
}
