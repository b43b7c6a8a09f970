// Stand-in for the Facebook SDK for Unity (Facebook.Unity): no network; the account is this machine's (FB_USER, else the machine name), friends come from FB_FRIENDS (comma-separated names, none if unset), and every answer is computed here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using SimpleJSON;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IAppRequestResult : IResult { string RequestID { get; } IEnumerable<string> To { get; } }
    public interface IShareResult : IResult { string PostId { get; } }
    public interface IGraphResult : IResult { Texture2D Texture { get; } }

    class Result : ILoginResult, IAppRequestResult, IShareResult, IGraphResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public string RequestID { get; set; }
        public IEnumerable<string> To { get; set; }
        public string PostId { get; set; }
        public Texture2D Texture { get; set; }
        public static Result Fail(string error) { return new Result { Error = error, RawResult = new JSONClass { ["error"] = error }.ToString() }; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
        public string UserId { get; private set; }
        public DateTime? LastRefresh { get; private set; }
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions, DateTime? lastRefresh)
        {
            TokenString = tokenString; UserId = userId; ExpirationTime = expirationTime; Permissions = permissions; LastRefresh = lastRefresh;
        }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.ExpirationTime > DateTime.UtcNow; } }
        /// <summary>
        /// A fixed string in this stub, unlike the SDK, where FB.AppId gives the app id set in the
        /// Facebook settings.
        /// </summary>
        public static string AppId { get { return "stand-in"; } }

        // ---- the account of this machine and its friends
        public static string UserName { get { return Environment.GetEnvironmentVariable("FB_USER") ?? Environment.MachineName; } }
        public static List<string> FriendNames
        {
            get { return (Environment.GetEnvironmentVariable("FB_FRIENDS") ?? "").Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList(); }
        }
        static string Hex(string s)
        {
            using (SHA256 sha = SHA256.Create()) return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", "").ToLowerInvariant();
        }
        /// <summary>A numeric user id, the same for the same name on every run.</summary>
        public static string IdOf(string name) { return "1" + (Convert.ToUInt64(Hex("id|" + name).Substring(0, 15), 16) % 100000000000000UL).ToString("D14"); }
        static string InviteTokenOf(string id) { return "AVk" + Hex("invite|" + id).Substring(0, 29); }
        static long requests;

        static void Later<T>(FacebookDelegate<T> callback, T result) where T : IResult
        {
            if (callback != null) Engine.ScheduleFrame(() => callback(result));
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            // onHideUnity and authResponse are ignored here, so the hide callback never runs,
            // whereas the SDK calls onHideUnity when it hides or shows the game around its
            // dialogs.
            Engine.ScheduleFrame(() => { IsInitialized = true; if (onInitComplete != null) onInitComplete(); });
        }
        /// <summary>
        /// Does nothing in this stub, unlike the SDK, which logs an app activation event to
        /// Facebook's app events.
        /// </summary>
        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            if (!IsInitialized) { Later<ILoginResult>(callback, Result.Fail("FB.Init() has not been called")); return; }
            // No login dialog here: every asked permission is granted and the login is never
            // cancelled, whereas the SDK shows a dialog where the player can cancel or decline
            // permissions.
            string id = IdOf(UserName);
            List<string> granted = (permissions ?? new[] { "public_profile" }).ToList();
            AccessToken token = new AccessToken("EAA" + Hex("token|" + UserName + "|" + id).Substring(0, 61), id, DateTime.UtcNow.AddDays(60), granted, DateTime.UtcNow);
            JSONClass raw = new JSONClass();
            raw["access_token"] = token.TokenString;
            raw["user_id"] = id;
            raw["expiration_timestamp"] = ((DateTimeOffset)token.ExpirationTime).ToUnixTimeSeconds().ToString();
            raw["granted_permissions"] = string.Join(",", granted);
            Engine.ScheduleFrame(() =>
            {
                AccessToken.CurrentAccessToken = token;
                if (callback != null) callback(new Result { RawResult = raw.ToString(), AccessToken = token });
            });
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        /// <summary>The request dialog: with no recipients given, the player picks every friend; with no friend it is closed unsent.</summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            if (!IsInitialized) { Later<IAppRequestResult>(callback, Result.Fail("FB.Init() has not been called")); return; }
            // No dialog is shown and filters, data and title are ignored, whereas the SDK opens a
            // request dialog in which the player chooses or cancels.
            List<string> friendIds = FriendNames.Select(IdOf).ToList();
            List<string> chosen = to != null
                ? to.Select(t => friendIds.FirstOrDefault(f => f == t || InviteTokenOf(f) == t) ?? t).ToList()
                : friendIds.Where(f => excludeIds == null || !excludeIds.Contains(f)).ToList();
            if (maxRecipients.HasValue) chosen = chosen.Take(maxRecipients.Value).ToList();
            if (chosen.Count == 0) { Later<IAppRequestResult>(callback, new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" }); return; }
            string requestId = (1000000000000000L + DateTime.UtcNow.Ticks % 100000000000000L + ++requests).ToString();
            JSONClass raw = new JSONClass();
            raw["request"] = requestId;
            JSONArray toArray = new JSONArray();
            foreach (string id in chosen) toArray.Add(id);
            raw["to"] = toArray;
            Later<IAppRequestResult>(callback, new Result { RawResult = raw.ToString(), RequestID = requestId, To = chosen });
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            if (!IsInitialized) { Later<IShareResult>(callback, Result.Fail("FB.Init() has not been called")); return; }
            // No share dialog: the link, title, description and photo are ignored and a post id is
            // always given, while the SDK opens a dialog the player may cancel.
            string postId = IdOf(UserName) + "_" + (DateTime.UtcNow.Ticks % 10000000000000000L + ++requests);
            JSONClass raw = new JSONClass();
            raw["postId"] = postId;
            Later<IShareResult>(callback, new Result { RawResult = raw.ToString(), PostId = postId });
        }

        /// <summary>Graph calls answered here: "me", "me/invitable_friends" (paged with limit and after), "{id}/picture" (a blank picture of the asked size).</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            // method and formData are ignored and the answer is built locally, unlike the SDK,
            // which sends the call with that method and form data to the Graph API.
            Later<IGraphResult>(callback, Graph(query ?? ""));
        }

        static Result Graph(string query)
        {
            if (!IsInitialized) return Result.Fail("FB.Init() has not been called");
            string path = query.Split('?')[0].Trim('/');
            Dictionary<string, string> args = new Dictionary<string, string>();
            if (query.Contains("?"))
                foreach (string kv in query.Substring(query.IndexOf('?') + 1).Split('&'))
                {
                    string[] p = kv.Split(new[] { '=' }, 2);
                    args[Uri.UnescapeDataString(p[0])] = p.Length > 1 ? Uri.UnescapeDataString(p[1]) : "";
                }
            string[] parts = path.Split('/');
            if (parts.Length == 2 && parts[1] == "picture")
            {
                int size = args.ContainsKey("type") ? (args["type"] == "large" ? 200 : args["type"] == "normal" ? 100 : 50) : 50;
                int w, h;
                w = args.ContainsKey("width") && int.TryParse(args["width"], out w) ? w : size;
                h = args.ContainsKey("height") && int.TryParse(args["height"], out h) ? h : w;
                string who = parts[0] == "me" && IsLoggedIn ? AccessToken.CurrentAccessToken.UserId : parts[0];
                return new Result { RawResult = "{}", Texture = new Texture2D(w, h) { name = "picture-" + who } };
            }
            if (!IsLoggedIn) return Result.Fail("An active access token must be used to query information about the current user.");
            if (path == "me")
                return new Result { RawResult = new JSONClass { ["id"] = AccessToken.CurrentAccessToken.UserId, ["name"] = UserName }.ToString() };
            if (path == "me/invitable_friends")
            {
                int limit, after, picture;
                if (!args.ContainsKey("limit") || !int.TryParse(args["limit"], out limit) || limit <= 0) limit = 25;
                if (!args.ContainsKey("after") || !int.TryParse(args["after"], out after)) after = 0;
                string fields = args.ContainsKey("fields") ? args["fields"] : "";
                System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(fields, @"width\((\d+)\)");
                picture = m.Success ? int.Parse(m.Groups[1].Value) : 50;
                List<string> names = FriendNames;
                JSONArray data = new JSONArray();
                foreach (string name in names.Skip(after).Take(limit))
                {
                    string id = IdOf(name);
                    JSONClass f = new JSONClass();
                    f["id"] = InviteTokenOf(id);
                    f["name"] = name;
                    f["picture"]["data"]["url"] = "https://graph.facebook.com/" + id + "/picture.png?width=" + picture + "&height=" + picture;
                    data.Add(f);
                }
                JSONClass page = new JSONClass();
                page["data"] = data;
                page["paging"]["cursors"]["before"] = after.ToString();
                page["paging"]["cursors"]["after"] = Math.Min(after + limit, names.Count).ToString();
                if (after + limit < names.Count)
                    page["paging"]["next"] = "https://graph.facebook.com/me/invitable_friends?limit=" + limit + "&after=" + (after + limit) + "&fields=" + Uri.EscapeDataString(fields);
                return new Result { RawResult = page.ToString() };
            }
            return Result.Fail("Unsupported get request: " + path);
        }
    }
}
