// Stand-in for the engine parts that reach platform SDKs: the Android Java bridge (inert: this is never Android) and the Social API (a local user, as Unity's default platform has).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    /// <summary>A Java object on Android. Here there is no Java: calls do nothing and return defaults, and runnables are not run.</summary>
    public partial class AndroidJavaObject : IDisposable
    {
        public string className { get; private set; }
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + fieldName);
            return default(T);
        }
        public void Dispose() { }
    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static partial class Social
    {
        static readonly SocialPlatforms.LocalUser user = new SocialPlatforms.LocalUser();
        /// <summary>Progress reported per achievement id, in percent.</summary>
        public static readonly Dictionary<string, double> reportedProgress = new Dictionary<string, double>();
        public static SocialPlatforms.ILocalUser localUser { get { return user; } }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok) reportedProgress[achievementID] = progress;
            if (callback != null) callback(ok);
        }
        public static void ShowAchievementsUI()
        {
            foreach (KeyValuePair<string, double> a in reportedProgress) Debug.Log("Achievement " + a.Key + ": " + a.Value + "%");
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
        string id { get; }
        void Authenticate(Action<bool> callback);
    }

    /// <summary>The player of this machine; signing in always works, as on Unity's local platform.</summary>
    public class LocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }
        public string userName { get { return Environment.UserName; } }
        public string id { get { return authenticated ? "local:" + Environment.UserName : "0"; } }
        public void Authenticate(Action<bool> callback) { authenticated = true; if (callback != null) callback(true); }
    }
}
