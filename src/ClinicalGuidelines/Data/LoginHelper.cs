/*
 * Runs the single sign-on flow: an OpenID Connect login in the system browser, then a role check,
 * then a call to the user API that trades the access token for a Firestore token before handing
 * the user to App.FirebaseAuth. Claims from the first identity fill a GuidelinesUser. Every
 * failure path reports false through the supplied handler, while on success the handler goes to
 * SignIn along with the user. Logout only delegates to App.FirebaseAuth.SignOut.
 */
using ClinicalGuidelines.Controls;
using ClinicalGuidelines.Delegates;
using ClinicalGuidelines.Models;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ClinicalGuidelines.Data
{
    public static class LoginHelper
    {
        public static LoginCompleteHandler LoginHandler { get; set; }

        public static async Task BeginSSOLoginAsync(LoginCompleteHandler handler)
        {
            GuidelinesUser user = new GuidelinesUser();

            // Environment variables can override the authority and the user API address; otherwise
            // the built-in defaults are used. The redirect URI is the app's URL scheme, which lets
            // the browser return control to the app.
            var options = new OidcClientOptions
            {
                Authority = Environment.GetEnvironmentVariable("GUIDELINES_AUTHORITY") ?? @"https://identity.example/",
                ClientId = @"YOUR_CLIENT_ID",
                Scope = "openid profile role userapi",
                RedirectUri = @"clinicalguidelines://",
                Browser = new WebAuthenticatorBrowser()
            };

            var oidcClient = new OidcClient(options);

            var result = await oidcClient.LoginAsync(new LoginRequest());

            // A login that fails or is cancelled yields no User, which leads to the final else and
            // a false result.
            if(result != null && result.User != null)
            {
                // Only the first identity is read, because the break ends the loop after it. With
                // no identities the user keeps an empty role list and is refused as a non-member.
                foreach (var claimIdentity in result.User.Identities)
                {
                    user.AptifyUserId = claimIdentity.Claims.FirstOrDefault(x => x.Type == "sub")?.Value;
                    user.FirstName = claimIdentity.Claims.FirstOrDefault(x => x.Type == "given_name")?.Value;
                    user.LastName = claimIdentity.Claims.FirstOrDefault(x => x.Type == "family_name")?.Value;
                    user.Suffix = claimIdentity.Claims.FirstOrDefault(x => x.Type == "suffix")?.Value;
                    user.Credentials = claimIdentity.Claims.FirstOrDefault(x => x.Type == "credentials")?.Value;
                    user.MemberType = claimIdentity.Claims.FirstOrDefault(x => x.Type == "member_type")?.Value;
                    user.MemberCategory = claimIdentity.Claims.FirstOrDefault(x => x.Type == "member_category")?.Value;
                    user.IdentityRefreshToken = result.AccessToken;

                    foreach (var role in claimIdentity.Claims.Where(x => x.Type == "role"))
                    {
                        // Roles are lower-cased so the member and staff checks below match
                        // whatever casing the claim uses.
                        user.Roles.Add(role.Value?.ToLower());
                    }

                    break;
                }

                if (user.Roles.Contains("member") || user.Roles.Contains("staff"))
                {
                    var apiResponse = await CGApiHelper.SendGetRequestAsync(Environment.GetEnvironmentVariable("GUIDELINES_USER_API") ?? @"https://userapi.example/clinicalguidelines/firestoreauth", result.AccessToken);

                    if (!apiResponse.IsSuccessStatusCode)
                    {
                        handler.Invoke(false);
                        return;
                    }

                    // The response body, read as plain text, is stored as the Firestore token.
                    user.FirestoreRefreshToken = await apiResponse.Content.ReadAsStringAsync();

                    App.FirebaseAuth.SignIn(handler, user);

                    // The flag in Preferences means the notice is shown only until it has been
                    // acknowledged once on this device, after a successful member sign-in.
                    if (!Preferences.Get("PresentedLegalNotice", false))
                    {
                        await Application.Current.MainPage.DisplayAlert("Legal Notice", "Adherence to these guidelines will not ensure successful treatment in every situation. Furthermore, these guidelines should not be interpreted as setting a standard of care or be deemed inclusive of all proper methods of care, nor exclusive of other methods of care reasonably directed to obtaining the same results. The ultimate judgment regarding the propriety of any specific therapy must be made by the physician and the patient in light of all the circumstances presented by the individual patient, and the known variability and biologic behavior of the disease. This guideline reflects the best available data at the time the guideline was prepared. The results of future studies may require revisions to the recommendations in this guideline to reflect new data.", "I UNDERSTAND");

                        Preferences.Set("PresentedLegalNotice", true);
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Login", "This app is available for Academy members only. If you are a current member and experiencing issues logging in, please contact the Member Resource Center for assistance.", "OK");

                    handler.Invoke(false);
                }
            }
            else
            {
                handler.Invoke(false);
            }
        }

        public static void Logout()
        {
            App.FirebaseAuth.SignOut();
        }
    }
}
