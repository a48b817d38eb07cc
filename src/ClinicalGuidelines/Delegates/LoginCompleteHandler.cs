/*
 * Callback that IFirebaseAuth.SignIn takes, told whether sign-in succeeded.
 */
namespace ClinicalGuidelines.Delegates
{
    public delegate void LoginCompleteHandler(bool success);
}
