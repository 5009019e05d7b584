// Stand-in for the Unity engine: Camera (orthographic, one screen pixel = one world unit), Ray, Physics.Raycast against box colliders.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        /// <summary>
        /// The direction is stored as given, unlike Unity's Ray, which normalizes it.
        /// </summary>
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Lifecycle.SceneObjects())
                    if (go.CompareTag("MainCamera") && go.activeInHierarchy)
                        foreach (Camera c in go.GetComponents<Camera>()) if (c.enabled) return c;
                return null;
            }
        }
        /// <summary>
        /// The ray always points along +z from the camera's z, whatever the camera's rotation,
        /// unlike Unity, which casts along the camera's view.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(new Vector3(p.x, p.y, transform.position.z), new Vector3(0f, 0f, 1f)); }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return new Vector3(p.x, p.y, p.z + transform.position.z); }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>
        /// Any collider other than BoxCollider gives no box here and is never hit by Raycast,
        /// unlike Unity.
        /// </summary>
        internal virtual bool WorldBox(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] Vector3 m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        /// <summary>World axis-aligned box: center and size in local units, scaled by the lossy scale, rotation ignored.</summary>
        internal override bool WorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale;
            Vector3 c = transform.position + Vector3.Scale(m_Center, s);
            Vector3 h = Vector3.Scale(m_Size, s) * 0.5f;
            h = new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z));
            min = c - h; max = c + h;
            return true;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool found = false;
            float best = float.MaxValue;
            foreach (Collider col in Lifecycle.Colliders())
            {
                if (!col.enabled || (layerMask & (1 << col.gameObject.layer)) == 0) continue;
                if (!col.WorldBox(out Vector3 min, out Vector3 max)) continue;
                if (Hit(ray, min, max, out float d) && d <= maxDistance && d < best)
                {
                    best = d; found = true;
                    hitInfo = new RaycastHit { collider = col, distance = d, point = ray.GetPoint(d) };
                }
            }
            return found;
        }

        static bool Hit(Ray r, Vector3 min, Vector3 max, out float dist)
        {
            // With t0 starting at 0, a ray whose origin lies inside a box hits it at distance 0,
            // unlike Unity, where a raycast does not detect a collider that contains its origin.
            double t0 = 0.0, t1 = double.PositiveInfinity;
            float[] o = { r.origin.x, r.origin.y, r.origin.z }, d = { r.direction.x, r.direction.y, r.direction.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            dist = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
                double a = (lo[i] - o[i]) / d[i], b = (hi[i] - o[i]) / d[i];
                if (a > b) (a, b) = (b, a);
                t0 = Math.Max(t0, a); t1 = Math.Min(t1, b);
                if (t0 > t1) return false;
            }
            dist = (float)(t0 * r.direction.magnitude);
            return true;
        }
    }
}
