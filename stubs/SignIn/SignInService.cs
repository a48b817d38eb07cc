// Stand-in for the sign-in service: an OpenID Connect provider for one user and the user API's firestoreauth.
using System;
using System.Buffers.Text;
using System.Collections.Concurrent;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace SignIn
{
    public static class SignInService
    {
        private const int Lifetime = 3600;

        public static WebApplication Start(string userFile, string url)
        {
            var user = JsonNode.Parse(File.ReadAllText(userFile)).AsObject();
            var key = RSA.Create(2048);
            var keyId = NewSecret().Substring(0, 16);
            var codes = new ConcurrentDictionary<string, Grant>();
            var accessTokens = new ConcurrentDictionary<string, bool>();

            var builder = WebApplication.CreateBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            app.Urls.Add(url);

            app.MapGet("/.well-known/openid-configuration", (HttpRequest request) =>
            {
                var issuer = Issuer(request);
                return Results.Json(new JsonObject
                {
                    ["issuer"] = issuer,
                    ["authorization_endpoint"] = issuer + "/authorize",
                    ["token_endpoint"] = issuer + "/token",
                    ["userinfo_endpoint"] = issuer + "/userinfo",
                    ["jwks_uri"] = issuer + "/jwks",
                    ["response_types_supported"] = new JsonArray("code"),
                    ["subject_types_supported"] = new JsonArray("public"),
                    ["id_token_signing_alg_values_supported"] = new JsonArray("RS256"),
                    ["code_challenge_methods_supported"] = new JsonArray("S256"),
                    ["grant_types_supported"] = new JsonArray("authorization_code")
                });
            });

            app.MapGet("/jwks", () =>
            {
                var parameters = key.ExportParameters(false);
                return Results.Json(new JsonObject
                {
                    ["keys"] = new JsonArray(new JsonObject
                    {
                        ["kty"] = "RSA",
                        ["use"] = "sig",
                        ["alg"] = "RS256",
                        ["kid"] = keyId,
                        ["n"] = Base64Url.EncodeToString(parameters.Modulus),
                        ["e"] = Base64Url.EncodeToString(parameters.Exponent)
                    })
                });
            });

            app.MapGet("/authorize", (HttpRequest request) =>
            {
                string clientId = request.Query["client_id"];
                string redirectUri = request.Query["redirect_uri"];
                string state = request.Query["state"];

                if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(redirectUri) || request.Query["response_type"] != "code")
                {
                    return Results.BadRequest();
                }

                // A code is issued at once for the single user read from the file, with no sign-in
                // step, unlike an OpenID Connect provider, which authenticates the end user at
                // this endpoint before redirecting.
                var code = NewSecret();
                codes[code] = new Grant
                {
                    ClientId = clientId,
                    Nonce = request.Query["nonce"],
                    CodeChallenge = request.Query["code_challenge"]
                };

                var location = redirectUri + (redirectUri.Contains('?') ? "&" : "?") + "code=" + Uri.EscapeDataString(code);
                if (state != null)
                {
                    location += "&state=" + Uri.EscapeDataString(state);
                }

                return Results.Redirect(location);
            });

            app.MapPost("/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                string verifier = form["code_verifier"];

                if (form["grant_type"] != "authorization_code"
                    || !codes.TryRemove((string)form["code"] ?? string.Empty, out var grant)
                    || string.IsNullOrEmpty(verifier)
                    || Base64Url.EncodeToString(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))) != grant.CodeChallenge
                    || (form.ContainsKey("client_id") && form["client_id"] != grant.ClientId))
                {
                    return Results.Json(new JsonObject { ["error"] = "invalid_grant" }, statusCode: 400);
                }

                var accessToken = NewSecret();
                accessTokens[accessToken] = true;

                var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                var claims = (JsonObject)user.DeepClone();
                claims["iss"] = Issuer(request);
                claims["aud"] = grant.ClientId;
                claims["iat"] = now;
                claims["exp"] = now + Lifetime;
                if (grant.Nonce != null)
                {
                    claims["nonce"] = grant.Nonce;
                }

                return Results.Json(new JsonObject
                {
                    ["access_token"] = accessToken,
                    ["token_type"] = "Bearer",
                    ["expires_in"] = Lifetime,
                    ["id_token"] = Sign(key, keyId, claims)
                });
            });

            app.MapGet("/userinfo", (HttpRequest request) =>
            {
                if (!accessTokens.ContainsKey(Bearer(request)))
                {
                    return Results.Unauthorized();
                }

                return Results.Json(user);
            });

            app.MapGet("/clinicalguidelines/firestoreauth", (HttpRequest request) =>
            {
                if (!accessTokens.ContainsKey(Bearer(request)))
                {
                    return Results.Unauthorized();
                }

                var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                var issuer = Issuer(request);
                // Issuer and subject are this server's URL and Sign uses its own RSA key, whereas
                // Firebase accepts a custom token only when both hold a service account's email
                // and that account's key signed it; the Firebase.Auth stub reads just uid.
                var customToken = new JsonObject
                {
                    ["iss"] = issuer,
                    ["sub"] = issuer,
                    ["aud"] = "https://identitytoolkit.googleapis.com/google.identity.identitytoolkit.v1.IdentityToolkit",
                    ["iat"] = now,
                    ["exp"] = now + Lifetime,
                    ["uid"] = user["sub"]?.DeepClone()
                };

                return Results.Text(Sign(key, keyId, customToken));
            });

            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        private static string Issuer(HttpRequest request)
        {
            return request.Scheme + "://" + request.Host + request.PathBase;
        }

        private static string Bearer(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : string.Empty;
        }

        private static string NewSecret()
        {
            return Base64Url.EncodeToString(RandomNumberGenerator.GetBytes(32));
        }

        private static string Sign(RSA key, string keyId, JsonObject payload)
        {
            var header = new JsonObject { ["alg"] = "RS256", ["typ"] = "JWT", ["kid"] = keyId };
            var input = Base64Url.EncodeToString(Encoding.UTF8.GetBytes(header.ToJsonString()))
                + "." + Base64Url.EncodeToString(Encoding.UTF8.GetBytes(payload.ToJsonString()));
            var signature = key.SignData(Encoding.ASCII.GetBytes(input), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return input + "." + Base64Url.EncodeToString(signature);
        }

        private class Grant
        {
            public string ClientId { get; set; }

            public string Nonce { get; set; }

            public string CodeChallenge { get; set; }
        }
    }
}
