/*
 * Sends one HTTP GET and hands back the raw response, using a fresh HttpClient per call so headers
 * never carry over between requests.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace ClinicalGuidelines.Data
{
    public static class CGApiHelper
    {
        public static async Task<HttpResponseMessage> SendGetRequestAsync(string url, string bearerToken = "")
        {
            using (HttpClient client = new HttpClient())
            {
                // Blank tokens, including the default, send no Authorization header.
                if (!string.IsNullOrWhiteSpace(bearerToken))
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);
                }
                return await client.GetAsync(url);
            }
        }
    }
}
