// Stand-in for the IsoTools library's physics: IsoBoxCollider boxes in iso space, hit by IsoPhysics rays (taps on the map).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace IsoTools.Physics
{
    /// <summary>A box in iso space around its IsoObject's position: centre = position + offset.
    /// Until set, size is the IsoObject's size and offset is half the size (the box covers the footprint).</summary>
    public class IsoBoxCollider : MonoBehaviour
    {
        [SerializeField] Vector3 _size, _offset;
        [SerializeField] bool sizeSet, offsetSet;

        public IsoObject isoObject { get { return GetComponentInChildren<IsoObject>() ?? GetComponentInParent<IsoObject>(); } }
        public Vector3 size
        {
            get { IsoObject iso; return sizeSet || (iso = isoObject) == null ? _size : iso.size; }
            set { _size = value; sizeSet = true; }
        }
        public Vector3 offset { get { return offsetSet ? _offset : size * 0.5f; } set { _offset = value; offsetSet = true; } }

        /// <summary>Slab test: the distance along the ray (from its origin) at which it enters the box.</summary>
        internal bool Raycast(Vector3 origin, Vector3 dir, out float distance)
        {
            distance = 0f;
            IsoObject iso = isoObject;
            if (iso == null) return false;
            Vector3 s = size, min = iso.position + offset - s * 0.5f;
            float enter = 0f, exit = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float lo = min[i], hi = min[i] + s[i];
                if (Math.Abs(dir[i]) < 1e-6f)
                {
                    if (origin[i] < lo || origin[i] > hi) return false;
                    continue;
                }
                float a = (lo - origin[i]) / dir[i], b = (hi - origin[i]) / dir[i];
                if (a > b) { float t = a; a = b; b = t; }
                enter = Math.Max(enter, a);
                exit = Math.Min(exit, b);
                if (enter > exit) return false;
            }
            distance = enter;
            return true;
        }
    }

    public struct IsoRaycastHit
    {
        public IsoBoxCollider collider;
        public Vector3 point;
        public float distance;
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    /// <summary>Rays in iso space (IsoWorld.RayFromIsoCameraToIsoPoint) against the enabled colliders of active objects.</summary>
    public static class IsoPhysics
    {
        /// <summary>Every hit, nearest the ray's origin (the viewer) first.</summary>
        public static IsoRaycastHit[] RaycastAll(Ray ray)
        {
            Vector3 dir = ray.direction.normalized;
            List<IsoRaycastHit> hits = new List<IsoRaycastHit>();
            foreach (IsoBoxCollider c in UnityEngine.Object.FindObjectsOfType<IsoBoxCollider>())
            {
                float d;
                if (c.enabled && c.Raycast(ray.origin, dir, out d))
                    hits.Add(new IsoRaycastHit { collider = c, point = ray.origin + dir * d, distance = d });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Ray ray, out IsoRaycastHit hit)
        {
            IsoRaycastHit[] all = RaycastAll(ray);
            hit = all.Length > 0 ? all[0] : new IsoRaycastHit();
            return all.Length > 0;
        }

        public static int RaycastNonAlloc(Ray ray, IsoRaycastHit[] results)
        {
            IsoRaycastHit[] all = RaycastAll(ray);
            int n = Math.Min(all.Length, results.Length);
            Array.Copy(all, results, n);
            return n;
        }
    }
}
