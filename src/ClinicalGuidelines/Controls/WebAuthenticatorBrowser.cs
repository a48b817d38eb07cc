/*
 * Lets OidcClient run its browser sign-in through Xamarin.Essentials WebAuthenticator. The flow
 * opens StartUrl and ends at EndUrl, and the values returned on the callback are rebuilt into a
 * callback URL that OidcClient can read.
 */
using IdentityModel.OidcClient.Browser;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace ClinicalGuidelines.Controls
{
    public class WebAuthenticatorBrowser : IBrowser
    {
        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            try
            {
                var result = await WebAuthenticator.AuthenticateAsync(new Uri(options.StartUrl), new Uri(options.EndUrl));

                // The callback's properties are escaped and joined into a query string; for
                // code=abc and state=x y the response is EndUrl followed by ?code=abc&state=x%20y.
                var query = string.Join("&", result.Properties.Select(x => Uri.EscapeDataString(x.Key) + "=" + Uri.EscapeDataString(x.Value)));

                return new BrowserResult
                {
                    Response = options.EndUrl + "?" + query,
                    ResultType = BrowserResultType.Success
                };
            }
            catch (TaskCanceledException)
            {
                // A cancelled authentication becomes UserCancel; other exceptions reach the
                // caller.
                return new BrowserResult
                {
                    ResultType = BrowserResultType.UserCancel
                };
            }
        }
    }
}
