// Stand-in for the Firebase instance id SDK (com.google.firebase.iid.FirebaseInstanceId): the device's push token,
// made once (random) and kept in a file in the personal folder; a new token is told to the messaging service.
using System.IO;
using System.Security.Cryptography;
using Firebase.Messaging;

namespace Firebase.Iid
{
    public class FirebaseInstanceId
    {
        static readonly object sync = new object();

        FirebaseInstanceId()
        {
        }

        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        static string TokenPath => Path.Combine(Android.App.AppPackage.PersonalFolder, "firebase_instance_id.token");

        /// <summary>The device's token, read from its file each time; made and saved on first use.</summary>
        public string Token
        {
            get
            {
                string token;
                lock (sync)
                {
                    var path = TokenPath;
                    if (File.Exists(path))
                        return File.ReadAllText(path).Trim();
                    token = NewId(11) + ":" + NewId(140);
                    File.WriteAllText(path, token);
                }
                FirebaseMessagingHost.NewToken(token);
                return token;
            }
        }

        static string NewId(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_";
            var id = new char[length];
            for (int i = 0; i < length; i++)
                id[i] = chars[RandomNumberGenerator.GetInt32(chars.Length)];
            return new string(id);
        }
    }
}
