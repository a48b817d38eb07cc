// Stand-in for Xamarin.Essentials.WebAuthenticator: the device's browser follows redirects until the callback URL.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class WebAuthenticator
    {
        private const int MaxRedirects = 20;

        public static async Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            using (var handler = new HttpClientHandler { AllowAutoRedirect = false })
            using (var client = new HttpClient(handler))
            {
                var current = url;

                for (var i = 0; i <= MaxRedirects; i++)
                {
                    if (current.OriginalString.StartsWith(callbackUrl.OriginalString, StringComparison.OrdinalIgnoreCase))
                    {
                        return new WebAuthenticatorResult(current.OriginalString);
                    }

                    HttpResponseMessage response;

                    try
                    {
                        response = await client.GetAsync(current);
                    }
                    catch (HttpRequestException)
                    {
                        // the browser shows an error page, which the user closes
                        throw new TaskCanceledException();
                    }

                    using (response)
                    {
                        var status = (int)response.StatusCode;
                        var location = response.Headers.Location;

                        if (status < 300 || status > 399 || location == null)
                        {
                            // the browser stays on a page, which the user closes
                            throw new TaskCanceledException();
                        }

                        current = location.IsAbsoluteUri ? location : new Uri(current, location);
                    }
                }

                throw new TaskCanceledException();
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
