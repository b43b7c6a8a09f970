// Stand-in for the Firebase SDK (Firebase, Firebase.Messaging): dependencies always resolve, and messaging hands each subscriber a push token derived from the device id.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavilableMissing, UnavailablePermission, UnavailableUpdating, UnavailableUpdaterequired, UnavailableOther }

    public sealed class FirebaseApp
    {
        /// <summary>Nothing is missing here: the stand-in needs no Play services.</summary>
        public static DependencyStatus CheckDependencies() { return DependencyStatus.Available; }
        public static Task<DependencyStatus> FixDependenciesAsync() { return Task.FromResult(CheckDependencies()); }
    }
}

namespace Firebase.Messaging
{
    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; private set; }
        public TokenReceivedEventArgs(string token) { Token = token; }
    }

    public static class FirebaseMessaging
    {
        static EventHandler<TokenReceivedEventArgs> handlers;

        /// <summary>This device's registration token: a hash of SystemInfo.deviceUniqueIdentifier.</summary>
        public static string Token
        {
            get
            {
                using (SHA256 sha = SHA256.Create())
                {
                    byte[] h = sha.ComputeHash(Encoding.UTF8.GetBytes("fcm|" + SystemInfo.deviceUniqueIdentifier));
                    return "fcm:" + BitConverter.ToString(h).Replace("-", "").ToLowerInvariant();
                }
            }
        }

        /// <summary>A new subscriber gets the token on the next frame, as the SDK calls back once registration is done.</summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                handlers += value;
                EventHandler<TokenReceivedEventArgs> h = value;
                Engine.ScheduleFrame(() =>
                {
                    if (handlers != null && Array.IndexOf(handlers.GetInvocationList(), h) >= 0) h(null, new TokenReceivedEventArgs(Token));
                });
            }
            remove { handlers -= value; }
        }
    }
}
