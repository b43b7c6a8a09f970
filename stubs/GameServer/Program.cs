// Stand-in of the game's HTTP server: listens on 127.0.0.1, routes POST /api/<path> to the area handlers and wraps answers in the envelope.
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>Thrown by a handler; becomes error_code/error_description. Codes 7, 8, 9 have a meaning to the client; the others are generic.</summary>
    public class ApiError : Exception
    {
        public const int BadParam = 1, Auth = 2, NotFound = 3, NotEnough = 4, Conflict = 5, OldVersion = 7, Maintenance = 8, Transferred = 9, Server = 99;
        public readonly int Code;
        public ApiError(int code, string description) : base(description) { Code = code; }
    }

    /// <summary>One request: its route, form fields, the authenticated player (if any) and extra keys to merge into data.</summary>
    public class Ctx
    {
        public string Route;
        public Dictionary<string, string> Form = new Dictionary<string, string>();
        public Player Player;          // set when user_id and token match
        public ApiError AuthError;     // why Player is null
        public JsonObject Extra = new JsonObject(); // merged into data (e.g. levelup_exp_arr)

        public bool Has(string key) { return Form.ContainsKey(key); }
        public string Str(string key, string def = null) { string v; return Form.TryGetValue(key, out v) ? v : def; }
        public string Need(string key)
        {
            string v = Str(key);
            if (string.IsNullOrEmpty(v)) throw new ApiError(ApiError.BadParam, "missing " + key);
            return v;
        }
        public int Int(string key)
        {
            int v;
            if (!int.TryParse(Need(key), out v)) throw new ApiError(ApiError.BadParam, "bad " + key);
            return v;
        }
        public int Int(string key, int def) { int v; return int.TryParse(Str(key), out v) ? v : def; }
        public JsonNode Json(string key)
        {
            try { return JsonNode.Parse(Need(key)); }
            catch (JsonException) { throw new ApiError(ApiError.BadParam, "bad json in " + key); }
        }
    }

    public static class Program
    {
        /// <summary>Route ("user/login") to handler. A handler returns the envelope's data (usually a JsonObject).</summary>
        public static readonly Dictionary<string, Func<Ctx, JsonNode>> Routes = new Dictionary<string, Func<Ctx, JsonNode>>();
        public static bool Facebook = true, Maintenance = false, Log = true;
        /// <summary>SKIP_TUTORIAL=1: new players start with the tutorial finished.</summary>
        public static bool SkipTutorial = Environment.GetEnvironmentVariable("SKIP_TUTORIAL") == "1";
        public static string MinAppVersion = null;
        static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>Every area file registers its routes here (one line per file).</summary>
        static void RegisterAll()
        {
            UserApi.Register(Routes);
            CafeApi.Register(Routes);
            KitchenApi.Register(Routes);
            CrewApi.Register(Routes);
            SocialApi.Register(Routes);
            StoreApi.Register(Routes);
            FortuneApi.Register(Routes);
            SettingsApi.Register(Routes);
            StoryApi.Register(Routes);
            DailyMissionApi.Register(Routes);
        }

        public static int Main(string[] args)
        {
            int port = -1;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--no-facebook") Facebook = false;
                else if (args[i] == "--maintenance") Maintenance = true;
                else if (args[i] == "--min-version" && i + 1 < args.Length) MinAppVersion = args[++i];
                else if (port < 0) int.TryParse(args[i], out port);
            }
            if (port <= 0)
            {
                Console.Error.WriteLine("usage: GameServer PORT [--no-facebook] [--maintenance] [--min-version X.Y.Z]");
                return 2;
            }
            Start(port);
            Console.WriteLine("listening on http://127.0.0.1:" + port);
            Console.Out.Flush();
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }

        /// <summary>Loads the data and serves on 127.0.0.1:port from a background thread.</summary>
        public static void Start(int port)
        {
            if (Routes.Count == 0)
            {
                Store.LoadData(Path.Combine(AppContext.BaseDirectory, "data"));
                RegisterAll();
            }
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            System.Threading.Thread t = new System.Threading.Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext c = listener.GetContext();
                    try { Serve(c); }
                    catch (Exception e) { Console.Error.WriteLine(e); try { c.Response.Abort(); } catch { } }
                }
            });
            t.IsBackground = true;
            t.Start();
        }

        static void Serve(HttpListenerContext c)
        {
            string path = c.Request.Url.AbsolutePath;
            byte[] body;
            if (!path.StartsWith("/api/"))
            {
                // Pictures the code downloads (banners): a blank 1x1 PNG; anything else is not here.
                if (path.EndsWith(".png") || path.EndsWith(".jpg"))
                {
                    c.Response.ContentType = "image/png";
                    body = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/x8AAwMCAO+ip1sAAAAASUVORK5CYII=");
                }
                else
                {
                    c.Response.StatusCode = 404;
                    body = Encoding.UTF8.GetBytes("not found");
                }
            }
            else
            {
                Dictionary<string, string> form = ReadForm(c.Request);
                string route = path.Substring(5).Trim('/');
                JsonObject envelope;
                lock (Store.Lock) envelope = Run(route, form);
                if (Log) Console.WriteLine(route + " -> " + envelope["error_code"]);
                c.Response.ContentType = "application/json; charset=utf-8";
                body = Encoding.UTF8.GetBytes(envelope.ToJsonString(JsonOut));
            }
            c.Response.ContentLength64 = body.Length;
            c.Response.OutputStream.Write(body, 0, body.Length);
            c.Response.Close();
        }

        /// <summary>Runs one API call and returns the whole envelope.</summary>
        public static JsonObject Run(string route, Dictionary<string, string> form)
        {
            Ctx ctx = new Ctx { Route = route, Form = form };
            try
            {
                Func<Ctx, JsonNode> handler;
                if (!Routes.TryGetValue(route, out handler)) throw new ApiError(ApiError.NotFound, "unknown api " + route);
                if (route != "user/aaa")
                {
                    if (Maintenance) throw new ApiError(ApiError.Maintenance, "");
                    if (MinAppVersion != null && CompareVersions(ctx.Str("app_version", "0"), MinAppVersion) < 0)
                        throw new ApiError(ApiError.OldVersion, "app version older than " + MinAppVersion);
                }
                Store.Authenticate(ctx);
                JsonNode data = handler(ctx);
                JsonObject obj = data as JsonObject;
                if (obj != null)
                {
                    if (ctx.Player != null && obj["user_update"] is JsonObject update) CrewApi.Carry(ctx.Player, update);
                    foreach (KeyValuePair<string, JsonNode> kv in ctx.Extra.ToArray())
                    {
                        ctx.Extra.Remove(kv.Key);
                        if (!obj.ContainsKey(kv.Key)) obj[kv.Key] = kv.Value;
                    }
                    if (!obj.ContainsKey("time")) obj["time"] = Store.Now;
                }
                if (ctx.Player != null && route != "user/aaa") ctx.Player.User["last_income_time"] = Store.Now; // the server check before login is no play
                return Envelope(0, "", data);
            }
            catch (ApiError e)
            {
                return Envelope(e.Code, e.Message, new JsonObject { ["time"] = Store.Now });
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return Envelope(ApiError.Server, e.Message, new JsonObject { ["time"] = Store.Now });
            }
        }

        static JsonObject Envelope(int code, string description, JsonNode data)
        {
            return new JsonObject { ["error_code"] = code, ["error_description"] = description, ["data"] = data };
        }

        static int CompareVersions(string a, string b)
        {
            string[] pa = a.Split('.'), pb = b.Split('.');
            for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
            {
                int x = 0, y = 0;
                if (i < pa.Length) int.TryParse(pa[i], out x);
                if (i < pb.Length) int.TryParse(pb[i], out y);
                if (x != y) return x.CompareTo(y);
            }
            return 0;
        }

        /// <summary>Fields of the query string and of a url-encoded or multipart body.</summary>
        static Dictionary<string, string> ReadForm(HttpListenerRequest req)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            ParseUrlEncoded(req.Url.Query.TrimStart('?'), form);
            string text;
            using (StreamReader r = new StreamReader(req.InputStream, Encoding.UTF8)) text = r.ReadToEnd();
            string type = req.ContentType ?? "";
            int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && b >= 0)
                ParseMultipart(text, "--" + type.Substring(b + 9).Split(';')[0].Trim('"', ' '), form);
            else
                ParseUrlEncoded(text, form);
            return form;
        }

        static void ParseUrlEncoded(string text, Dictionary<string, string> form)
        {
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? "" : pair.Substring(eq + 1);
                form[Uri.UnescapeDataString(k.Replace('+', ' '))] = Uri.UnescapeDataString(v.Replace('+', ' '));
            }
        }

        static void ParseMultipart(string text, string boundary, Dictionary<string, string> form)
        {
            foreach (string part in text.Split(new[] { boundary }, StringSplitOptions.None))
            {
                int split = part.IndexOf("\r\n\r\n");
                if (split < 0) continue;
                string head = part.Substring(0, split);
                int n = head.IndexOf("name=\"");
                if (n < 0) continue;
                string name = head.Substring(n + 6, head.IndexOf('"', n + 6) - n - 6);
                string value = part.Substring(split + 4);
                if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
                form[name] = value;
            }
        }
    }
}
