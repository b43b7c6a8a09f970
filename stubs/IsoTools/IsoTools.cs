// Stand-in for the IsoTools library's placement: IsoObject (a position and size on the iso grid) and IsoWorld (the iso <-> screen mapping).
using System.Collections.Generic;
using UnityEngine;

namespace IsoTools
{
    /// <summary>
    /// The world's mapping, the classic 2:1 projection: screen.x = (x - y) * tileSize,
    /// screen.y = (x + y) * tileSize * tileRatio + z * tileHeight. Larger x + y lies farther back.
    /// </summary>
    public class IsoWorld : MonoBehaviour
    {
        const float RayLength = 1000f;
        static readonly List<IsoWorld> worlds = new List<IsoWorld>();
        public float tileSize = 32f, tileRatio = 0.5f, tileHeight = 32f;

        void OnEnable() { if (!worlds.Contains(this)) worlds.Add(this); }
        void OnDisable() { worlds.Remove(this); }

        /// <summary>The index-th live world; a scene without one gets a default world for index 0.</summary>
        public static IsoWorld GetWorld(int index)
        {
            worlds.RemoveAll(w => w == null);
            if (worlds.Count == 0 && index == 0) new GameObject("IsoWorld").AddComponent<IsoWorld>();
            return index >= 0 && index < worlds.Count ? worlds[index] : null;
        }

        internal static IsoWorld Of(Component c)
        {
            IsoWorld w = c.GetComponentInParent<IsoWorld>();
            return w != null && w.isActiveAndEnabled ? w : GetWorld(0);
        }

        public Vector2 IsoToScreen(Vector3 iso)
        {
            return new Vector2((iso.x - iso.y) * tileSize, (iso.x + iso.y) * tileSize * tileRatio + iso.z * tileHeight);
        }

        public Vector3 ScreenToIso(Vector2 screen, float isoZ)
        {
            float diff = screen.x / tileSize, sum = (screen.y - isoZ * tileHeight) / (tileSize * tileRatio);
            return new Vector3((sum + diff) * 0.5f, (sum - diff) * 0.5f, isoZ);
        }

        /// <summary>Distance from the viewer, growing along the view direction; placed objects take it as their transform's z.</summary>
        public float IsoToDepth(Vector3 iso) { return (iso.x + iso.y) * tileSize * tileRatio - iso.z * tileHeight; }

        /// <summary>The iso point on the plane z = 0 under touch 'finger' (the mouse when no such touch), through the main camera.</summary>
        public Vector3 TouchIsoPosition(int finger)
        {
            Vector2 p = finger < Input.touchCount ? Input.GetTouch(finger).position : (Vector2)Input.mousePosition;
            Camera cam = Camera.main;
            return ScreenToIso(cam != null ? (Vector2)cam.ScreenToWorldPoint(p) : p, 0f);
        }

        /// <summary>The view direction in iso space: every iso point along it shows at the same screen point.</summary>
        public Vector3 viewDirection { get { return new Vector3(1f, 1f, -2f * tileSize * tileRatio / tileHeight).normalized; } }

        /// <summary>A ray in iso space from in front of everything, through isoPoint, away from the viewer.</summary>
        public Ray RayFromIsoCameraToIsoPoint(Vector3 isoPoint)
        {
            Vector3 d = viewDirection;
            return new Ray(isoPoint - d * RayLength, d);
        }
    }

    /// <summary>An object on the iso grid; its transform follows its iso position through its world.</summary>
    public class IsoObject : MonoBehaviour
    {
        [SerializeField] Vector3 _position;
        [SerializeField] Vector3 _size = Vector3.one;

        public Vector3 position { get { return _position; } set { _position = value; Place(); } }
        public float positionX { get { return _position.x; } set { position = new Vector3(value, _position.y, _position.z); } }
        public float positionY { get { return _position.y; } set { position = new Vector3(_position.x, value, _position.z); } }
        public float positionZ { get { return _position.z; } set { position = new Vector3(_position.x, _position.y, value); } }

        public Vector3 size { get { return _size; } set { _size = new Vector3(Mathf.Max(0f, value.x), Mathf.Max(0f, value.y), Mathf.Max(0f, value.z)); } }
        public float sizeX { get { return _size.x; } set { size = new Vector3(value, _size.y, _size.z); } }
        public float sizeY { get { return _size.y; } set { size = new Vector3(_size.x, value, _size.z); } }
        public float sizeZ { get { return _size.z; } set { size = new Vector3(_size.x, _size.y, value); } }

        void Awake() { Place(); }

        void Place()
        {
            IsoWorld world = IsoWorld.Of(this);
            Vector2 screen = world.IsoToScreen(_position);
            transform.position = new Vector3(screen.x, screen.y, world.IsoToDepth(_position));
        }
    }
}
