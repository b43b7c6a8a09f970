// Stand-in for the Unity player: loads the first scene, runs frames, and reads typed commands that stand in for the screen and touch input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Player
{
    /// <summary>The root script each scene starts, and the values its scene file holds that no code sets (field=value), as the scene files would hold them.</summary>
    public static readonly Dictionary<string, string> SceneRoots = new Dictionary<string, string>
    {
        { "Opening", "OpeningController" }, { "Landing", "LandingScene" }, { "Loading", "LoadingScene" },
        { "Main", "MainScene" }, { "FriendMain", "FriendMainScene" }, { "DemoCreateAccount", "DemoCreateAccountScene loadSceneName=Main" },
    };

    readonly StringBuilder output = new StringBuilder();
    public bool Quit { get; private set; }

    /// <summary>Starts the game at its first scene: FIRST_SCENE, else Opening.</summary>
    public Player(string firstScene = null)
    {
        Assembly.Load("Game");
        Engine.Reset();
        PlayerPrefs.Reload();
        Debug.Logged += (type, text) => Write(type == LogType.Log ? text : type + ": " + text);
        Engine.SceneFactory = name =>
        {
            string root;
            string[] saved = SceneRoots.TryGetValue(name, out root) ? root.Split(' ') : null;
            Type script = saved != null ? Assets.FindScript(saved[0]) : null;
            if (script == null) { Write("no such scene: " + name); return null; }
            GameObject scene = Assets.BuildScene(script);
            foreach (string[] kv in saved.Skip(1).Select(v => v.Split('='))) script.GetField(kv[0]).SetValue(scene.GetComponent(script), kv[1]);
            return scene;
        };
        Engine.LoadNow(firstScene ?? Environment.GetEnvironmentVariable("FIRST_SCENE") ?? "Opening");
        Engine.Step();
    }

    void Write(string line) { lock (output) output.AppendLine(line); }

    /// <summary>Runs one command and returns what it printed, the game's log lines included.</summary>
    public string Execute(string line)
    {
        line = line.Trim();
        if (line.IndexOf(" #") > 0) line = line.Substring(0, line.IndexOf(" #")).TrimEnd(); // what follows " #" is a comment
        if (line.Length == 0 || line.StartsWith("#")) return Flush();
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        try
        {
            switch (cmd)
            {
                case "wait": Engine.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "pause": Engine.Pause(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "scene":
                    Write("scene: " + Engine.activeScene);
                    foreach (Component c in Live().SelectMany(g => g.GetComponents<Component>()).Where(c => IsA(c.GetType(), "Page") || IsA(c.GetType(), "PopupPage")))
                        Write((IsA(c.GetType(), "PopupPage") ? "popup: " : "page: ") + c.GetType().Name + " at " + PathOf(c.transform));
                    break;
                case "texts":
                    foreach (GameObject g in Live())
                        foreach (Text t in g.GetComponents<Text>())
                            if (t.enabled && t.text.Length > 0) Write(PathOf(g.transform) + ": " + t.text.Replace("\n", "\\n"));
                    break;
                case "find":
                    foreach (GameObject g in Live()) if (PathOf(g.transform).Contains(arg)) Write(PathOf(g.transform));
                    break;
                case "click":
                    {
                        GameObject g = Find(arg);
                        Input.mousePosition = Aim(g);
                        PointerEventData e = new PointerEventData(EventSystem.current) { pointerPress = g, position = Input.mousePosition };
                        // GetComponents, not GetComponent: the latter adds a missing engine component to a built object.
                        bool ui = false;
                        for (Transform t = g.transform; t != null; t = t.parent) if (t.gameObject.GetComponents<Canvas>().Length > 0) ui = true;
                        // Whether the pointer is over UI is set by hand here, from a Canvas on the
                        // object or one of its parents or a click handler on the object, where
                        // Unity's EventSystem finds it by raycasting at the pointer.
                        EventSystem.pointerOverUI = ui || g.GetComponents<IPointerClickHandler>().Length > 0;
                        // The click goes straight to the named object; ExecuteEvents.Execute, as
                        // in Unity, does not climb to a parent's handler the way the input
                        // module's raycast-driven click does.
                        if (!ExecuteEvents.Execute(g, e, ExecuteEvents.pointerClickHandler) && EventSystem.pointerOverUI) Write("nothing to press at " + arg);
                        Tap();
                        EventSystem.pointerOverUI = false;
                        break;
                    }
                case "drag":
                    {
                        // drag FROM TO [HOLD]: a finger down on FROM, still for HOLD seconds, slid to TO, lifted.
                        string[] a = arg.Split(' ');
                        Vector3 from = Aim(Find(a[0])), to = Aim(Find(a[1]));
                        float hold = a.Length > 2 ? float.Parse(a[2], System.Globalization.CultureInfo.InvariantCulture) : 0f;
                        Touch t = new Touch { position = from, phase = TouchPhase.Began, tapCount = 1 };
                        Input.mousePosition = from; Input.touches.Add(t); Engine.Step();
                        for (float s = 0; s < hold; s += Engine.FrameTime) { t.phase = TouchPhase.Stationary; Input.touches[0] = t; Engine.Step(); }
                        // The finger always slides in five equal steps, one frame each, whatever
                        // the distance; from x=0 to x=100 it reports 20, 40, 60, 80 and 100.
                        for (int i = 1; i <= 5; i++) { t.phase = TouchPhase.Moved; t.position = Vector3.Lerp(from, to, i / 5f); Input.mousePosition = t.position; Input.touches[0] = t; Engine.Step(); }
                        t.phase = TouchPhase.Ended; Input.touches[0] = t; Engine.Step();
                        Input.touches.Clear();
                        break;
                    }
                case "pinch":
                    {
                        // pinch PIXELS: two fingers around the screen's centre end PIXELS farther apart (negative: closer).
                        float d = float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture), gap = Math.Max(50f, 100f - Math.Min(0f, d));
                        Vector2 c = new Vector2(Screen.width / 2f, Screen.height / 2f);
                        Touch a = new Touch { fingerId = 0, position = c - new Vector2(gap, 0), phase = TouchPhase.Began }, b = new Touch { fingerId = 1, position = c + new Vector2(gap, 0), phase = TouchPhase.Began };
                        Input.touches.Add(a); Input.touches.Add(b); Engine.Step();
                        for (int i = 0; i < 5; i++)
                        {
                            // Each finger moves d/10 per frame for five frames, so the gap changes
                            // by d in all: pinch 40 starts the fingers 200 apart and ends 240
                            // apart; pinch -60 starts them 320 apart and ends 260 apart.
                            Vector2 step = new Vector2(d / 10f, 0);
                            a.phase = b.phase = TouchPhase.Moved; a.deltaPosition = -step; b.deltaPosition = step; a.position -= step; b.position += step;
                            Input.touches[0] = a; Input.touches[1] = b; Engine.Step();
                        }
                        a.phase = b.phase = TouchPhase.Ended; a.deltaPosition = b.deltaPosition = Vector2.zero; Input.touches[0] = a; Input.touches[1] = b; Engine.Step();
                        Input.touches.Clear();
                        break;
                    }
                case "type":
                    {
                        int s = arg.IndexOf(' ');
                        GameObject g = Find(s < 0 ? arg : arg.Substring(0, s));
                        g.GetComponent<InputField>().Type(s < 0 ? "" : arg.Substring(s + 1));
                        Engine.Step();
                        break;
                    }
                case "call": Call(arg); Engine.Step(); break;
                case "quit": Quit = true; break;
                default: Write("unknown command: " + cmd); break;
            }
        }
        catch (Exception e) { Write("error: " + (e is TargetInvocationException ? e.InnerException : e)); }
        return Flush();
    }

    string Flush() { lock (output) { string s = output.ToString(); output.Clear(); return s; } }

    /// <summary>The finger goes down for a frame and comes up the next, as the mouse and the touch screen report it.</summary>
    static void Tap()
    {
        Touch t = new Touch { position = Input.mousePosition, phase = TouchPhase.Began, tapCount = 1 };
        // A press is reported both as mouse button 0 and as a touch in the same frames, so code
        // reading either input sees it.
        Input.buttonsDown.Add(0); Input.buttonsHeld.Add(0); Input.touches.Add(t);
        Engine.Step();
        Input.buttonsDown.Clear(); Input.buttonsHeld.Clear(); Input.buttonsUp.Add(0);
        t.phase = TouchPhase.Ended; Input.touches[0] = t;
        Engine.Step();
        Input.buttonsUp.Clear(); Input.touches.Clear();
    }

    /// <summary>The screen point a finger on this object touches: the middle of its map collider, else its position.</summary>
    static Vector3 Aim(GameObject g)
    {
        Vector3 at = g.transform.position;
        IsoTools.Physics.IsoBoxCollider box = g.GetComponents<IsoTools.Physics.IsoBoxCollider>().FirstOrDefault() ?? g.GetComponentsInChildren<IsoTools.Physics.IsoBoxCollider>().FirstOrDefault();
        if (box != null && box.isoObject != null) { Vector2 sc = IsoTools.IsoWorld.GetWorld(0).IsoToScreen(box.isoObject.position + box.offset); at = new Vector3(sc.x, sc.y, 0); }
        // Without a main camera the world point is returned unchanged as the screen point.
        return Camera.main != null ? Camera.main.WorldToScreenPoint(at) : at;
    }

    static bool IsA(Type t, string name) { for (; t != null; t = t.BaseType) if (t.Name == name) return true; return false; }
    static List<GameObject> Live() { return Engine.AllObjects().Where(g => g.activeInHierarchy).ToList(); }
    public static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    /// <summary>The active object whose path is PATH or ends with /PATH; PATH#N takes the N-th of several.</summary>
    public static GameObject Find(string path)
    {
        int n = 0, hash = path.LastIndexOf('#');
        if (hash > 0 && int.TryParse(path.Substring(hash + 1), out n)) path = path.Substring(0, hash);
        List<GameObject> all = Live().Where(g => { string p = PathOf(g.transform); return p == path || p.EndsWith("/" + path); }).ToList();
        if (all.Count <= n) throw new ArgumentException("no active object at " + path);
        return all[n];
    }

    void Call(string arg)
    {
        string[] parts = arg.Split(new[] { ' ' }, 2);
        int dot = parts[0].LastIndexOf('.');
        string typeName = parts[0].Substring(0, dot), method = parts[0].Substring(dot + 1);
        string[] args = parts.Length > 1 ? parts[1].Split(' ') : new string[0];
        int nth = 0, hash = typeName.IndexOf('#');
        if (hash > 0) { nth = int.Parse(typeName.Substring(hash + 1)); typeName = typeName.Substring(0, hash); }
        Component target = Live().SelectMany(g => g.GetComponents<Component>()).Where(c => c.GetType().Name == typeName).Skip(nth).FirstOrDefault();
        if (target == null) throw new ArgumentException("no live " + typeName);
        MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
        if (m == null) throw new ArgumentException("no method " + method + " with " + args.Length + " arguments on " + typeName);
        object[] values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType, target)).ToArray();
        object r = m.Invoke(target, values);
        if (r is System.Collections.IEnumerator) ((MonoBehaviour)target).StartCoroutine((System.Collections.IEnumerator)r);
        else if (m.ReturnType != typeof(void)) Write(method + " = " + r);
    }

    /// <summary>
    /// A typed argument. An object argument is the live one at that path; where the scene has none (a button
    /// wired in the inspector passes itself), one named so is made under the target, as the scene would hold it.
    /// </summary>
    static object Convert(string s, Type t, Component target)
    {
        if (t == typeof(string)) return s;
        if (t.IsEnum) return Enum.Parse(t, s);
        if (typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject))
        {
            GameObject g = Live().FirstOrDefault(x => { string p = PathOf(x.transform); return p == s || p.EndsWith("/" + s); });
            if (g == null)
            {
                g = new GameObject(s);
                g.transform.SetParent(target.transform, false);
                if (t != typeof(GameObject)) g.AddComponent(t);
                if (g.GetComponent<Toggle>() != null) g.GetComponent<Toggle>().isOn = true; // a toggle is passed on as it is pressed
            }
            return t == typeof(GameObject) ? (object)g : g.GetComponent(t);
        }
        return System.Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
    }

    public static int Main(string[] args)
    {
        string commands = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--server") Environment.SetEnvironmentVariable("GAME_SERVER", args[++i]);
            else if (args[i] == "--scene") Environment.SetEnvironmentVariable("FIRST_SCENE", args[++i]);
            else if (args[i] == "--prefs") Environment.SetEnvironmentVariable("PLAYER_PREFS", args[++i]);
            else commands = args[i];
        }
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER")))
            Environment.SetEnvironmentVariable("GAME_SERVER", StartServer());
        Player player = new Player();
        TextReader input = commands == null ? Console.In : new StreamReader(commands);
        Console.Write(player.Execute(""));
        string line;
        while (!player.Quit && !Application.quitRequested && (line = input.ReadLine()) != null)
        {
            if (commands != null) Console.WriteLine("> " + line);
            Console.Write(player.Execute(line));
        }
        return 0;
    }

    /// <summary>Starts the game server's stand-in on a free loopback port, in this process, and returns its address.</summary>
    public static string StartServer()
    {
        System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start();
        int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        GameServer.Program.Log = false;
        GameServer.Store.GameClock = () => Engine.Clock;
        GameServer.Program.Start(port);
        return "http://127.0.0.1:" + port;
    }
}
