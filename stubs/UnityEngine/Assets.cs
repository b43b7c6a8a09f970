// Stand-in for how Unity makes objects: loading Resources, building scenes and prefabs from their scripts' serialized fields, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    /// <summary>
    /// Builds what the editor would have saved: a scene from its root script, a prefab from the script its
    /// name or path names. Each serialized field that holds an engine object gets a new child object named
    /// after the field (a button as its click handler knows it), with the component its type asks for, filled
    /// the same way in turn.
    /// </summary>
    public static class Assets
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        /// <summary>True while the builder (not the game's code) adds components.</summary>
        internal static bool building;
        public static int ArrayLength = 6;
        const int MaxDepth = 7;

        static List<Type> scripts;
        static IEnumerable<Type> Scripts()
        {
            if (scripts == null)
                scripts = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                    .Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition).ToList();
            return scripts;
        }
        public static Type FindScript(string name)
        {
            string n = Simplify(name);
            return Scripts().Where(t => Simplify(t.Name) == n).OrderBy(t => t.Assembly == typeof(Object).Assembly ? 1 : 0).FirstOrDefault();
        }
        static string Simplify(string s)
        {
            s = new string(s.Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();
            foreach (string w in new[] { "prefab", "template", "object" }) s = s.Replace(w, "");
            return s;
        }
        static bool IsGame(Type t) { return t.Assembly != typeof(Object).Assembly; }
        static bool Derives(Type t, string name) { for (Type b = t; b != null; b = b.BaseType) if (b.Name == name) return true; return false; }
        static bool IsShared(Type t) { return Derives(t, "MainPage") || Derives(t, "Singleton`1"); }

        // ---------- Resources
        internal static Object Load(string path, Type type)
        {
            string key = path + "|" + type.Name;
            Object o;
            if (cache.TryGetValue(key, out o) && o != null) return o;
            o = LoadNew(path, type);
            if (o != null) { o.name = Path.GetFileName(path); cache[key] = o; }
            return o;
        }
        static Object LoadNew(string path, Type type)
        {
            string file = null;
            string dir = Path.GetDirectoryName(Path.Combine(Resources.Root, path));
            if (Directory.Exists(dir))
                file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
            if (file != null)
            {
                string text = File.ReadAllText(file);
                Type so = typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject) ? type : null;
                if (so == null && file.EndsWith(".json") && !typeof(TextAsset).IsAssignableFrom(type))
                {
                    JsonNode n = JsonNode.Parse(text);
                    string tn = n is JsonObject && n["$type"] != null ? (string)n["$type"] : null;
                    if (tn != null) so = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetTypes().FirstOrDefault(t => t.Name == tn)).FirstOrDefault(t => t != null);
                }
                if (so != null) return FromJson(JsonNode.Parse(text), so) as Object;
                // Any other found file, whatever its extension, becomes a TextAsset of its text
                // whenever the asked type allows one (Object included), while Unity gives the
                // asset the file was imported as, such as a Texture2D for an image.
                if (type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(text);
                // A found file asked for as a type that is neither a scriptable object nor a text
                // asset, such as a texture, gives null here, where Unity returns the asset
                // imported from that file when it has the asked type.
                return null;
            }
            // Unity's Resources.Load gives null for a path with no asset, but here a path with no
            // file still yields something: a built prefab (or its component) for object and
            // component types, and otherwise a blank placeholder from Placeholder.
            if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
            {
                Type script = FindScript(Path.GetFileName(path));
                // A base script (Unit for Staff and Customer) is not the prefab's own: its users add the role.
                if (script != null && type == typeof(GameObject) && Scripts().Any(t => t.BaseType == script)) script = null;
                // A prefab no script is named after holds the script its user takes it as ("PopupMessage" as ConfirmMessagePopupPage).
                ScanCode();
                if (script == null) usedAs.TryGetValue(Path.GetFileName(path), out script);
                if (script == null && typeof(Component).IsAssignableFrom(type) && type != typeof(Component)) script = type;
                GameObject go = Prefab(Path.GetFileName(path), script);
                go.lazy = script == null;
                return typeof(Component).IsAssignableFrom(type) ? (Object)go.GetComponent(type) : go;
            }
            return Placeholder(type);
        }

        /// <summary>A blank piece of art, sound or data of the asked type.</summary>
        static Object Placeholder(Type type)
        {
            if (type == typeof(Object) || type == typeof(Sprite)) return new Sprite();
            if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(64, 64);
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) return ScriptableObject.CreateInstance(type);
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject) && type.GetConstructor(Type.EmptyTypes) != null)
                return (Object)Activator.CreateInstance(type);
            return null;
        }

        /// <summary>Fills an object's public fields from JSON: values, lists, nested classes, and assets named by their Resources path.</summary>
        public static object FromJson(JsonNode n, Type type)
        {
            if (n == null) return null;
            if (type == typeof(string)) return n.ToString();
            if (type.IsEnum) return Enum.Parse(type, n.ToString());
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(n.ToString(), type, System.Globalization.CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(type) && n is JsonValue) return Load(n.ToString(), type);
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type e = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
                foreach (JsonNode x in n.AsArray()) list.Add(FromJson(x, e));
                if (!type.IsArray) return list;
                Array a = Array.CreateInstance(e, list.Count); list.CopyTo(a, 0); return a;
            }
            object o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Activator.CreateInstance(type);
            foreach (KeyValuePair<string, JsonNode> kv in n.AsObject())
            {
                FieldInfo f = type.GetField(kv.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) f.SetValue(o, FromJson(kv.Value, f.FieldType));
            }
            return o;
        }

        // ---------- building
        class Context { public readonly List<Component> made = new List<Component>(); public bool scene; }

        /// <summary>Builds a scene from its root script, with a camera, and wakes it as a loaded scene does.</summary>
        public static GameObject BuildScene(Type rootScript)
        {
            GameObject cam = new GameObject("Main Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            GameObject root = new GameObject(rootScript.Name);
            root.isAsset = true;
            root.built = true;
            Context ctx = new Context { scene = true };
            building = true;
            try { Fill(root.AddComponent(rootScript), ctx, 0); } finally { building = false; }
            root.isAsset = false;
            Wake(root);
            return root;
        }

        /// <summary>A prefab: an object outside the scene that Instantiate copies.</summary>
        public static GameObject Prefab(string name, Type script)
        {
            GameObject go = new GameObject(name);
            go.isAsset = true;
            go.built = true;
            bool was = building;
            building = true;
            try { if (script != null) Fill(go.AddComponent(script), new Context(), 0); } finally { building = was; }
            return go;
        }

        /// <summary>A script asked of an object the builder knew nothing about is filled as if it had been saved there.</summary>
        internal static void FillAdded(Component c)
        {
            if (!IsGame(c.GetType())) return;
            bool was = building;
            building = true;
            try { Fill(c, new Context(), 1); } finally { building = was; }
            Wire(c);
        }

        internal static void Wake(GameObject root)
        {
            List<Component> all = root.transform.AllDescendants(true).SelectMany(t => t.gameObject.components).ToList();
            foreach (Component c in all) if (c.gameObject.built && IsGame(c.GetType())) Wire(c);
            foreach (Component c in all) if (c is MonoBehaviour && !c.destroyed) Engine.Added(c);
        }

        /// <summary>
        /// A toggle's or slider's change, wired in the editor to its script's handler: a public On... method that
        /// nothing in the code calls, named after the widget, or for a script's one toggle, its only such method.
        /// </summary>
        static void Wire(Component c)
        {
            List<FieldInfo> widgets = SerializedFields(c.GetType()).Where(f => f.FieldType == typeof(UI.Toggle) || f.FieldType == typeof(UI.Slider)).ToList();
            if (widgets.Count == 0) return;
            ScanCode();
            List<MethodInfo> handlers = new List<MethodInfo>();
            for (Type b = c.GetType(); IsGame(b); b = b.BaseType)
                handlers.AddRange(b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                    .Where(h => h.Name.StartsWith("On") && h.ReturnType == typeof(void) && h.GetParameters().Length == 0 && !called.Contains(h) && !called.Contains(h.GetBaseDefinition())));
            foreach (FieldInfo f in widgets)
            {
                MethodInfo h = handlers.FirstOrDefault(x => x.Name.IndexOf(f.Name, StringComparison.OrdinalIgnoreCase) >= 0 || x.Name.Contains(f.FieldType.Name))
                    ?? (widgets.Count == 1 && handlers.Count == 1 && f.FieldType == typeof(UI.Toggle) ? handlers[0] : null);
                Component w = f.GetValue(c) as Component;
                if (h == null || w == null) continue;
                Action a = (Action)Delegate.CreateDelegate(typeof(Action), c, h);
                if (w is UI.Toggle) ((UI.Toggle)w).onValueChanged.AddListener(v => a());
                else ((UI.Slider)w).onValueChanged.AddListener(v => a());
            }
        }

        /// <summary>
        /// Fields the game's code fills itself: assigned by a method (not the constructor, Awake, Start or OnEnable), or a list it adds to or clears.
        /// The editor leaves those empty, so the builder does too.
        /// </summary>
        static HashSet<FieldInfo> setByCode;
        static readonly HashSet<FieldInfo> runtimeHosts = new HashSet<FieldInfo>();
        static readonly Dictionary<FieldInfo, Type> savedRows = new Dictionary<FieldInfo, Type>();
        /// <summary>Fields the code reaches through their parent (a badge's text switches the badge on and off).</summary>
        static readonly HashSet<FieldInfo> parented = new HashSet<FieldInfo>();
        /// <summary>The script a named prefab is taken as: a name the code loads, cast to a script.</summary>
        static readonly Dictionary<string, Type> usedAs = new Dictionary<string, Type>();
        /// <summary>The names a script's click handler (a method taking the pressed Button) compares the button's name with.</summary>
        static readonly Dictionary<Type, List<string>> clickLabels = new Dictionary<Type, List<string>>();
        static readonly HashSet<MethodBase> called = new HashSet<MethodBase>();
        static readonly Dictionary<short, OpCode> opcodes = typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Select(f => (OpCode)f.GetValue(null)).GroupBy(o => o.Value).ToDictionary(g => g.Key, g => g.First());
        static bool SetByCode(FieldInfo f) { ScanCode(); return setByCode.Contains(f); }
        static void ScanCode()
        {
            if (setByCode != null) return;
            setByCode = new HashSet<FieldInfo>();
            foreach (Type t in Scripts().Select(x => x.Assembly).Distinct().Where(a => a != typeof(Object).Assembly).SelectMany(a => a.GetTypes()))
                foreach (MethodBase m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    Scan(m);
        }
        static void Scan(MethodBase m)
        {
            byte[] il;
            try { il = m.GetMethodBody() == null ? null : m.GetMethodBody().GetILAsByteArray(); } catch { return; }
            if (il == null) return;
            FieldInfo lastList = null, lastObj = null, lastField = null; int since = 99, sinceObj = 99, sinceField = 99, sinceStr = 99;
            string lastStr = null;
            bool clickHandler = m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(UI.Button);
            for (int i = 0; i < il.Length;)
            {
                short v = il[i] == 0xFE ? (short)(0xFE00 | il[i + 1]) : il[i];
                OpCode op;
                if (!opcodes.TryGetValue(v, out op)) return;
                i += op.Size;
                int token = op.OperandType == OperandType.InlineNone ? 0 : il.Length >= i + 4 ? BitConverter.ToInt32(il, i) : 0;
                since++; sinceObj++; sinceField++; sinceStr++;
                try
                {
                    if (op == OpCodes.Stfld || op == OpCodes.Ldfld)
                    {
                        FieldInfo f = m.Module.ResolveField(token, m.DeclaringType.IsGenericType ? m.DeclaringType.GetGenericArguments() : null, null);
                        // Awake, Start and OnEnable only fill what the inspector left empty, or cache it.
                        if (op == OpCodes.Stfld) { if (!new[] { "Awake", "Start", "OnEnable" }.Contains(m.Name)) setByCode.Add(f); }
                        else if (f.FieldType.IsGenericType) { lastList = f; since = 0; }
                        else if (f.FieldType == typeof(Transform) || f.FieldType == typeof(RectTransform) || f.FieldType == typeof(GameObject)) { lastObj = f; sinceObj = 0; }
                        if (op == OpCodes.Ldfld) { lastField = f; sinceField = 0; }
                    }
                    else if (op == OpCodes.Ldstr) { lastStr = m.Module.ResolveString(token); sinceStr = 0; }
                    else if ((op == OpCodes.Isinst || op == OpCodes.Castclass) && lastStr != null && sinceStr < 6)
                    {
                        Type t = m.Module.ResolveType(token);
                        if (IsGame(t) && typeof(Component).IsAssignableFrom(t) && !usedAs.ContainsKey(Path.GetFileName(lastStr))) usedAs[Path.GetFileName(lastStr)] = t;
                    }
                    if (op == OpCodes.Callvirt || op == OpCodes.Call || op == OpCodes.Ldftn || op == OpCodes.Ldvirtftn)
                    {
                        MethodBase c = m.Module.ResolveMethod(token, m.DeclaringType.IsGenericType ? m.DeclaringType.GetGenericArguments() : null, m.IsGenericMethod ? m.GetGenericArguments() : null);
                        called.Add(c);
                        // A field reached through its parent: field.transform.parent, or a Transform field's parent.
                        if (c.Name == "get_parent" && c.DeclaringType == typeof(Transform) && sinceField <= 2) parented.Add(lastField);
                        if (clickHandler && c.Name == "op_Equality" && c.DeclaringType == typeof(string) && sinceStr == 1)
                        {
                            if (!clickLabels.ContainsKey(m.DeclaringType)) clickLabels[m.DeclaringType] = new List<string>();
                            clickLabels[m.DeclaringType].Add(lastStr);
                        }
                        // A container the code fills (SetParent, Instantiate under it) holds nothing saved; one whose
                        // children it reads by type holds rows the editor placed there.
                        if (lastObj != null && sinceObj < 6 && (c.Name == "SetParent" || c.Name == "set_parent" || c.Name == "Instantiate")) runtimeHosts.Add(lastObj);
                        else if (lastObj != null && sinceObj < 6 && c.Name == "GetComponentsInChildren" && c.IsGenericMethod && IsGame(c.GetGenericArguments()[0])) savedRows[lastObj] = c.GetGenericArguments()[0];
                        if (lastList != null && since < 6 && c.DeclaringType == lastList.FieldType && new[] { "Add", "Clear", "Insert", "AddRange" }.Contains(c.Name)) setByCode.Add(lastList);
                    }
                }
                catch (Exception) { }
                switch (op.OperandType)
                {
                    case OperandType.InlineNone: break;
                    case OperandType.ShortInlineBrTarget: case OperandType.ShortInlineI: case OperandType.ShortInlineVar: i += 1; break;
                    case OperandType.InlineVar: i += 2; break;
                    case OperandType.InlineI8: case OperandType.InlineR: i += 8; break;
                    case OperandType.InlineSwitch: i += 4 + 4 * BitConverter.ToInt32(il, i); break;
                    default: i += 4; break;
                }
            }
        }

        static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (Type b = t; b != null && IsGame(b); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsDefined(typeof(HideInInspector), false) && !f.IsInitOnly)
                        yield return f;
        }

        static void Fill(Component c, Context ctx, int depth)
        {
            ctx.made.Add(c);
            if (depth >= MaxDepth) return;
            if (!IsGame(c.GetType()))
            {
                // An engine widget's own references (a scroll view's content, an input field's text) are always set in a scene.
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    if (typeof(Component).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null && Concrete(f.FieldType) != null)
                        f.SetValue(c, Child(c, f.Name, Concrete(f.FieldType), ctx, depth));
                return;
            }
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                Type ft = f.FieldType;
                object now = f.GetValue(c);
                if (now == null && FillPlain(ft, 0) is object plain) { f.SetValue(c, plain); continue; }
                if (SetByCode(f) || (now != null && !(now is ICollection && ((ICollection)now).Count == 0))) continue;
                Type et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
                if (et != null)
                {
                    // Plain lists start empty; a colour or vector table has entries, as a scene would give it.
                    int n = et.IsValueType && !et.IsPrimitive && !et.IsEnum ? ArrayLength : 0;
                    if (!typeof(Object).IsAssignableFrom(et)) { if (now == null) f.SetValue(c, ft.IsArray ? (object)Array.CreateInstance(et, n) : Activator.CreateInstance(ft)); continue; }
                    IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                    // A list of art (no objects: sprites, sounds) holds ten, one per digit, as a digit list does.
                    int count = typeof(Component).IsAssignableFrom(et) || et == typeof(GameObject) ? ArrayLength : 10;
                    for (int i = 0; i < count; i++)
                    {
                        object v = Make(c, f.Name + i, f.Name, et, ctx, depth);
                        if (v == null) break;
                        list.Add(v);
                    }
                    if (ft.IsArray) { Array a = Array.CreateInstance(et, list.Count); list.CopyTo(a, 0); f.SetValue(c, a); }
                    else f.SetValue(c, list);
                }
                else if (typeof(Object).IsAssignableFrom(ft))
                {
                    // One the code reaches through its parent has a parent of its own.
                    object made = Make(parented.Contains(f) ? Child(c, f.Name + "Parent", null, ctx, depth) : c, ObjectName(c.GetType(), f), f.Name, ft, ctx, depth);
                    f.SetValue(c, made);
                    Type row;
                    Transform host = made is GameObject ? ((GameObject)made).transform : made as Transform;
                    if (host != null && savedRows.TryGetValue(f, out row) && !runtimeHosts.Contains(f))
                        for (int i = 0; i < ArrayLength; i++) Child(host, row.Name + i, row, ctx, depth + 1);
                }
            }
        }

        /// <summary>
        /// A button is named as its script's click handler knows it: the handler's name whose words are the field's
        /// (buttonOrder: ButtonOrder), else the one name left that its words match, the same words shortened
        /// (ButtonSoundOn: ButtonSfxOn, buttonFB: ButtonFacebook) or some left out (buttonMinus: ButtonItemMinus).
        /// </summary>
        static string ObjectName(Type t, FieldInfo f)
        {
            if (!typeof(UI.Button).IsAssignableFrom(f.FieldType)) return f.Name;
            List<string> labels = new List<string>();
            for (Type b = t; b != null && IsGame(b); b = b.BaseType) if (clickLabels.ContainsKey(b)) labels.AddRange(clickLabels[b]);
            string same = labels.FirstOrDefault(l => Words(l).SequenceEqual(Words(f.Name)));
            if (same != null) return same;
            List<FieldInfo> buttons = SerializedFields(t).Where(b => typeof(UI.Button).IsAssignableFrom(b.FieldType)).ToList();
            // Of those, the ones sharing most words (ButtonSfxOn, not ButtonSfxOff).
            List<IGrouping<int, string>> like = labels.Distinct().Where(l => !buttons.Any(b => Words(b.Name).SequenceEqual(Words(l))) && Like(Words(f.Name), Words(l)))
                .GroupBy(l => Words(l).Intersect(Words(f.Name)).Count()).OrderByDescending(g => g.Key).ToList();
            return like.Count > 0 && like[0].Count() == 1 ? like[0].First() : f.Name;
        }
        static string[] Words(string s)
        {
            return System.Text.RegularExpressions.Regex.Matches(s, "[A-Z]?[a-z0-9]+|[A-Z]+(?![a-z])").Select(m => m.Value.ToLowerInvariant()).Where(w => w != "button" && w != "btn").ToArray();
        }
        static bool Like(string[] a, string[] b)
        {
            return a.Length > 0 && b.Length > 0 && ((a.Length == b.Length && a.Zip(b, (x, y) => x[0] == y[0]).All(x => x)) || Within(a, b) || Within(b, a));
        }
        static bool Within(string[] a, string[] b) { int i = 0; foreach (string w in b) if (i < a.Length && a[i] == w) i++; return i == a.Length; }

        /// <summary>What the editor saves for a plain serialized value: "" for a string, a new object for a [Serializable] class.</summary>
        static object FillPlain(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (depth > 3 || !t.IsClass || t.IsAbstract || !t.IsSerializable || typeof(Object).IsAssignableFrom(t) || typeof(IEnumerable).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.GetConstructor(Type.EmptyTypes) == null) return null;
            object o = Activator.CreateInstance(t);
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (f.GetValue(o) == null && FillPlain(f.FieldType, depth + 1) is object v) f.SetValue(o, v);
            return o;
        }

        static Type Concrete(Type t)
        {
            if (t == typeof(UI.Graphic) || t == typeof(UI.MaskableGraphic)) return typeof(UI.Image);
            if (t == typeof(UI.Selectable)) return typeof(UI.Button);
            if (t == typeof(Renderer)) return typeof(SpriteRenderer);
            if (t.IsAbstract || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
            return t;
        }

        static object Make(Component owner, string name, string fieldName, Type t, Context ctx, int depth)
        {
            if (t == typeof(GameObject))
            {
                Type script = FindScript(fieldName);
                if (script != null && script != owner.GetType() && IsGame(script) && !IsShared(script))
                {
                    // Named after a script, it holds that one, and whatever else its users ask of it.
                    GameObject made = fieldName.ToLowerInvariant().Contains("prefab") ? (GameObject)Load("Prefab/" + script.Name, typeof(GameObject)) : Child(owner, name, script, ctx, depth).gameObject;
                    made.lazy = true;
                    return made;
                }
                // A prefab or object whose script nothing names: it holds what its users ask of it.
                GameObject plain = Child(owner, name, null, ctx, depth).gameObject;
                plain.lazy = true;
                return plain;
            }
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (IsShared(t) || (IsGame(t) && t.IsAssignableFrom(ctx.made[0].GetType())))
                    return ctx.scene ? ctx.made.FirstOrDefault(m => t.IsInstanceOfType(m)) : null;
                Type ct = Concrete(t);
                if (ct == null) return null;
                if (IsGame(ct) && fieldName.ToLowerInvariant().Contains("prefab")) return Load("Prefab/" + ct.Name, ct);
                return Child(owner, name, ct, ctx, depth);
            }
            if (t == typeof(Object)) return null;
            return Placeholder(t);
        }

        static Component Child(Component owner, string name, Type script, Context ctx, int depth)
        {
            GameObject go = new GameObject(name) { built = true };
            go.transform.SetParent(owner.transform, false);
            if (script == null || script == typeof(Transform) || script == typeof(RectTransform)) return go.transform;
            if (Derives(script, "Page") || Derives(script, "PopupPage")) go.SetActive(false);
            Component c = go.AddComponent(script);
            Fill(c, ctx, depth + 1);
            // A toggle group is there for the toggles under it.
            if (c is UI.ToggleGroup)
                for (int i = 0; i < ArrayLength; i++)
                {
                    GameObject t = new GameObject(name + i) { built = true, lazy = true };
                    t.transform.SetParent(go.transform, false);
                    t.AddComponent<UI.Toggle>().group = (UI.ToggleGroup)c;
                }
            return c;
        }
    }

    /// <summary>Object.Instantiate: copies a hierarchy and its serialized fields, pointing references inside the copy at the copies.</summary>
    static class Cloner
    {
        static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(GameObject), typeof(MonoBehaviour), typeof(Transform) };

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // Objects that are neither game objects nor components are copied shallowly, so
                // the copy shares the original's lists, arrays and nested objects, where Unity's
                // Instantiate gives a scriptable object its own copies of its serialized data.
                Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(src, map);
            root.name = src.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> kv in map.ToList())
                if (kv.Key is Component) CopyFields((Component)kv.Key, (Component)kv.Value, map);
            if (parent != null) root.transform.SetParent(parent, false);
            root.isAsset = false;
            Assets.Wake(root);
            return original is Component ? map[original] : root;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name);
            go.isAsset = true;
            go.tag = src.tag; go.layer = src.layer; go.built = src.built; go.lazy = src.lazy; go.roleSet = src.roleSet;
            if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components.Skip(1))
            {
                if (c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType());
                n.gameObject = go;
                go.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.children.ToList())
            {
                GameObject cg = CopyTree(child.gameObject, map);
                cg.transform._parent = go.transform;
                go.transform.children.Add(cg.transform);
                Engine.RemoveRoot(cg);
                cg.isAsset = false;
            }
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool game = from.GetType().Assembly != typeof(Object).Assembly;
            for (Type t = from.GetType(); t != null && !engineBases.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized;
                    if (f.IsInitOnly || (game && t.Assembly != typeof(Object).Assembly && !serialized)) continue;
                    // UnityEvent fields are skipped, so a copy's events keep only what its
                    // constructor made, while Unity copies the persistent listeners saved in the
                    // inspector. The toggle and slider handlers that Wire adds come back when Wake
                    // runs on copies of built objects.
                    if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
            if (from is Transform)
            {
                Transform a = (Transform)from, b = (Transform)to;
                b.localPosition = a.localPosition; b.localRotation = a.localRotation; b.localScale = a.localScale;
                RectTransform ra = a as RectTransform, rb = b as RectTransform;
                rb.anchorMin = ra.anchorMin; rb.anchorMax = ra.anchorMax; rb.pivot = ra.pivot; rb.sizeDelta = ra.sizeDelta;
            }
            UI.Toggle tg = to as UI.Toggle;
            if (tg != null && tg.group != null) { UI.ToggleGroup g = tg.group; tg.group = null; tg.group = g; }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            if (v is Array)
            {
                Array a = (Array)((Array)v).Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
                return a;
            }
            if (v is IList && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)Activator.CreateInstance(v.GetType());
                foreach (object x in (IList)v) l.Add(Remap(x, map));
                return l;
            }
            // Any other reference, such as an instance of a [Serializable] class, is shared by the
            // original and the copy, while Unity's Instantiate gives the copy its own instance.
            // Elements of lists and arrays follow the same rule, so only the containers themselves
            // are new.
            return v;
        }
    }
}
