// Stand-in for Xamarin.Essentials.WebAuthenticator: the device's browser follows redirects until the callback URL.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Unlike the real WebAuthenticator, which opens a browser and waits for the app to be called
    /// back, this stub makes plain GET requests and follows Location headers itself, so no page is
    /// shown and nothing can be entered.
    /// </summary>
    public static class WebAuthenticator
    {
        public static async Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                var current = url;
                while (!current.OriginalString.StartsWith(callbackUrl.OriginalString, StringComparison.OrdinalIgnoreCase))
                {
                    using (var response = await client.GetAsync(current))
                    {
                        if (response.Headers.Location == null)
                        {
                            // the browser stays on a page, which the user closes
                            throw new TaskCanceledException();
                        }
                        current = new Uri(current, response.Headers.Location);
                    }
                }
                return new WebAuthenticatorResult(current.OriginalString);
            }
        }
    }

    public class WebAuthenticatorResult
    {
        public WebAuthenticatorResult(string callbackUrl)
        {
            var fragmentStart = callbackUrl.IndexOf('#');
            var fragment = fragmentStart < 0 ? string.Empty : callbackUrl.Substring(fragmentStart + 1);
            var withoutFragment = fragmentStart < 0 ? callbackUrl : callbackUrl.Substring(0, fragmentStart);
            var queryStart = withoutFragment.IndexOf('?');
            var query = queryStart < 0 ? string.Empty : withoutFragment.Substring(queryStart + 1);

            AddParameters(query);
            AddParameters(fragment);
        }

        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        private void AddParameters(string text)
        {
            foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var equals = pair.IndexOf('=');
                var key = equals < 0 ? pair : pair.Substring(0, equals);
                var value = equals < 0 ? string.Empty : pair.Substring(equals + 1);

                Properties[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
            }
        }
    }
}
