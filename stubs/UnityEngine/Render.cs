// Stand-in for the Unity engine's art, audio and camera types: blank placeholders that report success (nothing is drawn or heard).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Texture : Object
    {
        public int width = 64, height = 64;
        public TextureWrapMode wrapMode;
        public FilterMode filterMode;
    }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { RGBA32, ARGB32, RGB24 }
    public partial class Texture2D : Texture
    {
        public Texture2D(int w, int h) { width = w; height = h; }
        public Texture2D(int w, int h, TextureFormat f, bool mipmap) : this(w, h) { }
        /// <summary>
        /// Reports success for any non-null data without decoding it and leaves width and height
        /// unchanged, unlike Unity, which decodes PNG or JPG bytes and resizes the texture.
        /// </summary>
        public bool LoadImage(byte[] data) { return data != null; }
        public void Apply() { }
        /// <summary>
        /// Gives an empty array, unlike Unity, which returns the encoded PNG.
        /// </summary>
        public byte[] EncodeToPNG() { return new byte[0]; }
    }
    public partial class Sprite : Object
    {
        public Texture2D texture = new Texture2D(64, 64);
        public Rect rect { get { return new Rect(0, 0, texture.width, texture.height); } }
        /// <summary>
        /// Uses a fixed 100 pixels per unit and ignores the pivot, because Create drops the rect,
        /// pivot and pixels-per-unit arguments that Unity uses for rect and bounds.
        /// </summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(texture.width / 100f, texture.height / 100f, 0)); } }
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) { return new Sprite { texture = t, name = t == null ? "" : t.name }; }
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot, float ppu) { return Create(t, r, pivot); }
    }
    public partial struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 c, Vector3 s) { center = c; size = s; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }
    public partial class Font : Object { }
    public partial class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        /// <summary>
        /// Copies nothing from the source, unlike Unity, which copies its properties, so color
        /// stays white.
        /// </summary>
        public Material(Material m) { }
        public void SetFloat(string n, float v) { }
        public void SetColor(string n, Color v) { color = v; }
    }
    public partial class Shader : Object { public static Shader Find(string n) { return new Shader { name = n }; } }
    public partial class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Material material = new Material();
        public Material sharedMaterial { get { return material; } set { material = value; } }
    }
    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }
    public partial class MeshRenderer : Renderer { }
    public enum CameraClearFlags { Skybox, SolidColor, Depth, Nothing }
    public partial class Camera : Behaviour
    {
        /// <summary>
        /// Returns whichever camera is found, unlike Unity, which looks for the camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main { get { return (Camera)Object.FindObjectOfType(typeof(Camera)); } }
        public float orthographicSize = 5f, fieldOfView = 60f, depth;
        public bool orthographic = true;
        public Color backgroundColor;
        public int cullingMask = -1;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        float UnitsPerPixel { get { return orthographicSize * 2f / pixelHeight; } }
        /// <summary>
        /// Always maps as an unrotated orthographic camera and keeps the given z, whereas Unity
        /// honours the projection and rotation and treats z as distance from the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - pixelWidth / 2f) * UnitsPerPixel, c.y + (p.y - pixelHeight / 2f) * UnitsPerPixel, p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + pixelWidth / 2f, (p.y - c.y) / UnitsPerPixel + pixelHeight / 2f, p.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 p) { Vector3 s = WorldToScreenPoint(p); return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
        public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z)); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z); }
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), Vector3.forward); }
    }
    public partial struct Ray { public Vector3 origin, direction; public Ray(Vector3 o, Vector3 d) { origin = o; direction = d; } }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public partial class Canvas : Behaviour
    {
        public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
        public float referencePixelsPerUnit = 100f, scaleFactor = 1f, planeDistance = 100f;
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
        public bool overrideSorting;
        public string sortingLayerName = "Default";
    }
    public partial class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
    }
    public partial class CanvasRenderer : Component
    {
        float a = 1f;
        public void SetAlpha(float v) { a = v; }
        public float GetAlpha() { return a; }
        public void SetColor(Color c) { }
    }
    public partial class Animator : Behaviour
    {
        public string current;
        public float speed = 1f;
        public void Play(string state) { current = state; }
        public void Play(string state, int layer) { current = state; }
        public void Play(string state, int layer, float t) { current = state; }
        public void SetTrigger(string n) { current = n; }
        public void SetBool(string n, bool v) { }
        public void SetInteger(string n, int v) { }
        public void SetFloat(string n, float v) { }
        public void ResetTrigger(string n) { }
    }
    public partial class Animation : Behaviour
    {
        public bool Play() { return true; }
        public bool Play(string n) { return true; }
        public void Stop() { }
        /// <summary>
        /// Always false, even after Play, unlike Unity.
        /// </summary>
        public bool isPlaying { get { return false; } }
    }
    public partial class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
        public bool isPlaying { get { return false; } }
    }
    public partial class Collider : Component { public bool enabled = true; }
    public partial class Collider2D : Behaviour { }
    public partial class BoxCollider2D : Collider2D { public Vector2 size, offset; }

    // ---- audio: silent clips that play for their length
    public enum AudioType { UNKNOWN, ACC, AIFF, MPEG, OGGVORBIS, WAV }
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public partial class AudioClip : Object
    {
        public float length = 1f;
        public int samples = 44100, frequency = 44100, channels = 1;
        public bool LoadAudioData() { return true; }
    }
    public partial class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }
    public partial class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend, minDistance = 1f, maxDistance = 500f, panStereo, time;
        public bool loop, mute, playOnAwake = true, ignoreListenerPause, ignoreListenerVolume, bypassEffects;
        public int priority = 128;
        public AudioRolloffMode rolloffMode;
        float playStart = -1f;
        public bool isPlaying { get { return playStart >= 0 && clip != null && (loop || Time.unscaledTime - playStart < clip.length); } }
        public void Play() { playStart = Time.unscaledTime; }
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float d) { Play(); }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float v) { }
        public void Stop() { playStart = -1f; }
        /// <summary>
        /// Forgets the position, so UnPause restarts the clip's length from zero, unlike Unity,
        /// which resumes where it paused.
        /// </summary>
        public void Pause() { playStart = -1f; }
        public void UnPause() { Play(); }
    }

    // ---- asset bundles: blank placeholders that finish at once
    public partial class AssetBundle : Object
    {
        public Object LoadAsset(string name, Type type) { return Assets.Load(name, type); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest { asset = LoadAsset(name, type) }; }
        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
        public Object[] LoadAllAssets() { return new Object[0]; }
        public string[] GetAllAssetNames() { return new string[0]; }
        public string[] GetAllScenePaths() { return new string[0]; }
        public void Unload(bool all) { }
        /// <summary>
        /// Never reads the file and never returns null, unlike Unity, which gives null when the
        /// bundle cannot be loaded.
        /// </summary>
        public static AssetBundle LoadFromFile(string path) { return new AssetBundle { name = path }; }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) }; }
        public static void UnloadAllAssetBundles(bool all) { }
    }
    public partial class AssetBundleRequest : AsyncOperation
    {
        public Object asset;
        public Object[] allAssets { get { return asset == null ? new Object[0] : new[] { asset }; } }
    }
    public partial class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle; }
    public partial class AssetBundleManifest : Object
    {
        public string[] GetAllAssetBundles() { return new string[0]; }
        public string[] GetAllDependencies(string n) { return new string[0]; }
        public Hash128 GetAssetBundleHash(string n) { return new Hash128(); }
    }
    public partial struct Hash128 { public override string ToString() { return "0"; } }
    public static partial class Caching
    {
        public static bool CleanCache() { return true; }
        public static bool ClearCache() { return true; }
        public static bool ready { get { return true; } }
        public static bool IsVersionCached(string url, int version) { return false; }
    }
}

namespace UnityEngine.Rendering
{
    public partial class SortingGroup : UnityEngine.Behaviour
    {
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }
}

namespace UnityEngine
{
    public partial class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetFloat(string name, float v) { values[name] = v; }
        public void SetColor(string name, Color v) { values[name] = v; }
        internal void CopyFrom(MaterialPropertyBlock b) { values.Clear(); foreach (KeyValuePair<string, object> kv in b.values) values[kv.Key] = kv.Value; }
    }
    public partial class Renderer
    {
        readonly MaterialPropertyBlock block = new MaterialPropertyBlock();
        public void GetPropertyBlock(MaterialPropertyBlock b) { b.CopyFrom(block); }
        public void SetPropertyBlock(MaterialPropertyBlock b) { block.CopyFrom(b); }
    }
}
