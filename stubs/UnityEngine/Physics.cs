// Part of the plain stand-in for the Unity engine (see Engine.cs): box colliders, layers, and ray
// and sphere casts over the active colliders of the loaded scenes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        /// <summary>
        /// Distance along a unit direction to where the box, grown by radius, is entered. As in
        /// Unity, a cast that starts inside the box does not hit it.
        /// </summary>
        internal bool Cast(Vector3 origin, Vector3 direction, float radius, out float distance)
        {
            distance = 0;
            var scale = transform.lossyScale;
            if (scale.x == 0 || scale.y == 0 || scale.z == 0) return false;
            var inverse = Quaternion.Inverse(transform.rotation);
            var o = inverse * (origin - transform.position);
            var d = inverse * direction;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            for (var i = 0; i < 3; i++)
            {
                var s = Math.Abs(scale[i]);
                // Adding radius to each half-extent treats the sphere as a box, so near edges and
                // corners this stub reports hits that Unity's sphere cast misses.
                var half = Math.Abs(m_Size[i]) * 0.5f * s + radius;
                var c = m_Center[i] * scale[i];
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (Math.Abs(o[i] - c) > half) return false;
                    continue;
                }
                var t1 = (c - half - o[i]) / d[i];
                var t2 = (c + half - o[i]) / d[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) return false;
            }
            distance = tMin;
            return tMin >= 0;
        }
    }

    public struct RaycastHit
    {
        internal Collider Collider;
        internal float Distance;
        public Transform transform => Collider ? Collider.transform : null;
    }

    public struct LayerMask
    {
        private static readonly Dictionary<string, int> Layers = new Dictionary<string, int> { { "Default", 0 } };

        /// <summary>User layers are named on first use, from 8 up.</summary>
        public static int NameToLayer(string layerName)
        {
            // Unity returns -1 for a layer name the project does not define; this stub assigns a
            // new layer instead.
            if (!Layers.TryGetValue(layerName, out var layer)) Layers[layerName] = layer = 8 + Layers.Count - 1;
            return layer;
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n));
    }

    public static class Physics
    {
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask) =>
            Cast(ray.origin, ray.direction, 0, results, maxDistance, layerMask);

        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask) =>
            Cast(origin, direction.normalized, radius, results, maxDistance, layerMask);

        private static int Cast(Vector3 origin, Vector3 direction, float radius, RaycastHit[] results, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var g in Engine.Objects.Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0))
            foreach (var box in g._components.OfType<BoxCollider>())
            {
                if (box.Cast(origin, direction, radius, out var d) && d <= maxDistance)
                {
                    hits.Add(new RaycastHit { Collider = box, Distance = d });
                }
            }
            var count = Math.Min(hits.Count, results.Length);
            // Unity leaves the order of non-alloc hits undefined; this stub sorts them nearest
            // first and keeps the nearest when results is too short.
            hits.OrderBy(h => h.Distance).Take(count).ToList().CopyTo(results);
            return count;
        }
    }
}
