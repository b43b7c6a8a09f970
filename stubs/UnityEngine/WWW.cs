// Stand-in for Unity's WWW and WWWForm: real HTTP through HttpClient; GAME_SERVER replaces the scheme and host of every address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string key, string value) { fields.Add(new KeyValuePair<string, string>(key, value ?? "")); }
        public void AddField(string key, int value) { AddField(key, value.ToString()); }
    }

    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task task;
        public string url { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }
        public int size { get { return bytes == null ? 0 : bytes.Length; } }
        public bool isDone { get { return task.IsCompleted; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        readonly int frame = Time.frameCount;
        /// <summary>An answer is seen one frame after the request at the soonest, as with a real network.</summary>
        public override bool keepWaiting { get { return !task.IsCompleted || Time.frameCount == frame; } }
        public Texture2D texture { get { return new Texture2D(64, 64); } }
        public AssetBundle assetBundle { get { return new AssetBundle { name = url }; } }
        public AudioClip GetAudioClip() { return new AudioClip(); }

        /// <summary>The address the request really goes to: GAME_SERVER's scheme and host in place of the given ones.</summary>
        public static string Redirect(string address)
        {
            string server = Environment.GetEnvironmentVariable("GAME_SERVER");
            Uri u;
            if (string.IsNullOrEmpty(server) || !Uri.TryCreate(address, UriKind.Absolute, out u) || (u.Scheme != "http" && u.Scheme != "https")) return address;
            return server.TrimEnd('/') + u.PathAndQuery;
        }

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Run(url, form);
            lock (inflight) inflight.Add(task);
        }

        static readonly List<Task> inflight = new List<Task>();
        /// <summary>The frame waits for the requests in flight (the server is on this machine), so a run does not depend on the clock.</summary>
        internal static void Settle()
        {
            Task[] all;
            lock (inflight) { all = inflight.ToArray(); inflight.Clear(); }
            Task.WaitAll(all, TimeSpan.FromSeconds(30));
        }
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }

        async Task Run(string address, WWWForm form)
        {
            try
            {
                if (address.StartsWith("file://"))
                {
                    string path = address.Substring(7);
                    if (File.Exists(path)) bytes = File.ReadAllBytes(path); else error = "file not found";
                    return;
                }
                string target = Redirect(address);
                Uri u;
                if (!Uri.TryCreate(target, UriKind.Absolute, out u) || !(u.IsLoopback))
                {
                    // Only the game server's stand-in on this machine is ever called.
                    error = "Cannot resolve destination host";
                    return;
                }
                HttpResponseMessage r = form == null
                    ? await client.GetAsync(target).ConfigureAwait(false)
                    : await client.PostAsync(target, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
                bytes = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!r.IsSuccessStatusCode) error = ((int)r.StatusCode) + " " + r.ReasonPhrase;
            }
            catch (Exception e) { error = e.Message; }
        }
        public void Dispose() { }
    }
}
