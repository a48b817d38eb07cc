// Stand-in for Firebase.Auth of the Firebase bindings: signs in with the custom token (a JWT holding "uid") that the user API gives; the signed-in user is kept between starts in a file under the folder named by DEVICE_STORAGE.
using System;
using System.IO;
using System.Text.Json;
using Android.Gms.Tasks;

namespace Firebase.Auth
{
    public class FirebaseUser : Java.Lang.Object
    {
        public string Uid { get; }

        internal FirebaseUser(string uid)
        {
            Uid = uid;
        }
    }

    public class FirebaseAuth : Java.Lang.Object
    {
        private static readonly string storage = Environment.GetEnvironmentVariable("DEVICE_STORAGE");

        public static FirebaseAuth Instance { get; } = new FirebaseAuth();

        public FirebaseUser CurrentUser { get; private set; }

        private FirebaseAuth()
        {
            if (!string.IsNullOrEmpty(storage) && File.Exists(Path.Combine(storage, "firebase-user")))
            {
                CurrentUser = new FirebaseUser(File.ReadAllText(Path.Combine(storage, "firebase-user")));
            }
        }

        public Task SignInWithCustomToken(string token)
        {
            // This stub only base64-decodes the token's middle part and takes its "uid", with no
            // check of signature, audience or expiry, unlike Firebase, whose server verifies a
            // custom token before signing in.
            var uid = ReadUid(token);
            if (string.IsNullOrEmpty(uid))
            {
                return new Task(false);
            }
            CurrentUser = new FirebaseUser(uid);
            Save();
            return new Task(true);
        }

        public void SignOut()
        {
            CurrentUser = null;
            Save();
        }

        private void Save()
        {
            if (string.IsNullOrEmpty(storage))
            {
                return;
            }
            Directory.CreateDirectory(storage);
            if (CurrentUser == null)
            {
                File.Delete(Path.Combine(storage, "firebase-user"));
            }
            else
            {
                File.WriteAllText(Path.Combine(storage, "firebase-user"), CurrentUser.Uid);
            }
        }

        private static string ReadUid(string token)
        {
            try
            {
                var payload = token.Split('.')[1].Replace('-', '+').Replace('_', '/');
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                using (var json = JsonDocument.Parse(Convert.FromBase64String(payload)))
                {
                    return json.RootElement.TryGetProperty("uid", out var uid) && uid.ValueKind == JsonValueKind.String ? uid.GetString() : null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
