// Stand-in for the engine's physics: colliders (box, sphere, capsule, mesh as its box, character
// controller), rigidbodies, layer masks, and ray and line tests against the scene's colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Ray queries take the objects from EngineLoop.SceneObjects, skip inactive objects and
    /// masked-out layers, and test each enabled collider in world space. Boxes and character
    /// controllers are tested through the transform's rotation and lossy scale, and spheres through
    /// the largest scale axis.
    /// </summary>
    public struct LayerMask
    {
        /// <summary>The project's layer names, index = layer number (filled by the host's settings).</summary>
        public static readonly string[] names = new string[32];
        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
        }
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int NameToLayer(string name) => Array.IndexOf(names, name);
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] ?? "" : "";
        public static int GetMask(params string[] layerNames) { int m = 0; foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }

    public struct Ray
    {
        Vector3 dir;
        public Vector3 origin;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
        public Vector3 direction { get => dir; set => dir = value.normalized; }
        public Vector3 GetPoint(float distance) => origin + dir * distance;
        public override string ToString() => "Origin: " + origin + ", Dir: " + dir;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public class Collider : Component
    {
        bool enabledField = true;
        public bool enabled { get => enabledField; set => enabledField = value; }
        public bool isTrigger;
        public PhysicMaterial material, sharedMaterial;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        /// <summary>World-space axis-aligned bounds.</summary>
        public virtual Bounds bounds => LocalBoxBounds(new Bounds(Vector3.zero, Vector3.one));

        protected Bounds LocalBoxBounds(Bounds local)
        {
            var t = transform;
            var b = new Bounds(t.TransformPoint(local.center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                var c = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                b.Encapsulate(t.TransformPoint(c));
            }
            return b;
        }

        /// <summary>Ray test in world space; returns the distance along the (normalised) direction.</summary>
        internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal) => IntersectBox(ray, new Bounds(Vector3.zero, Vector3.one), out distance, out normal);

        protected bool IntersectBox(Ray ray, Bounds local, out float distance, out Vector3 normal)
        {
            var t = transform;
            var s = t.lossyScale;
            // into the box's unscaled local frame
            var inv = Quaternion.Inverse(t.rotation);
            var o = inv * (ray.origin - t.position);
            var d = inv * ray.direction;
            var min = Vector3.Scale(local.min, s); var max = Vector3.Scale(local.max, s);
            var lo = Vector3.Min(min, max); var hi = Vector3.Max(min, max);
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo[i] || o[i] > hi[i]) { distance = 0; normal = default; return false; } continue; }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                float sg = -1;
                if (t1 > t2) { var tmp = t1; t1 = t2; t2 = tmp; sg = 1; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = sg; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) { distance = 0; normal = default; return false; }
            }
            // an origin inside the box does not hit it, as in the engine
            if (tmin < 0) { distance = 0; normal = default; return false; }
            distance = tmin;
            var n = Vector3.zero; if (axis >= 0) n[axis] = sign;
            normal = t.rotation * n;
            return true;
        }

        protected static bool IntersectSphere(Ray ray, Vector3 center, float radius, out float distance, out Vector3 normal)
        {
            var oc = ray.origin - center;
            float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - radius * radius;
            float disc = b * b - c;
            distance = 0; normal = default;
            if (disc < 0) return false;
            float sq = (float)Math.Sqrt(disc);
            float t0 = -b - sq;
            if (t0 < 0) return false;
            distance = t0;
            normal = (ray.GetPoint(distance) - center).normalized;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds => LocalBoxBounds(new Bounds(center, size));
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal) => IntersectBox(ray, new Bounds(center, size), out distance, out normal);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * WorldRadius * 2);
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal) => IntersectSphere(ray, transform.TransformPoint(center), WorldRadius, out distance, out normal);
    }

    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    /// <summary>An upright capsule (tested as its box) that Move displaces and stops on ground below.</summary>
    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f, slopeLimit = 45, stepOffset = 0.3f, skinWidth = 0.08f;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }
        Vector3 Size => new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2);
        public override Bounds bounds => LocalBoxBounds(new Bounds(center, Size));
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal) => IntersectBox(ray, new Bounds(center, Size), out distance, out normal);

        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled) return CollisionFlags.None;
            var t = transform;
            var start = t.position;
            var target = start + motion;
            isGrounded = false;
            var flags = CollisionFlags.None;
            // Only a downward ray looks for ground. Walls and ceilings never stop the move or set
            // Sides or Above, unlike Unity's controller, which collides in every direction.
            if (motion.y <= 0)
            {
                float up = height * Math.Abs(t.lossyScale.y) * 0.5f;
                var from = new Vector3(target.x, start.y + up, target.z);
                foreach (var hit in Physics.RaycastAll(new Ray(from, Vector3.down), up - motion.y + skinWidth, ~0))
                {
                    if (hit.collider.transform.IsChildOf(t) || hit.collider.isTrigger) continue;
                    if (hit.point.y >= target.y) { target.y = hit.point.y; isGrounded = true; flags = CollisionFlags.Below; }
                    break;
                }
            }
            t.position = target;
            velocity = Time.deltaTime > 0 ? (target - start) / Time.deltaTime : Vector3.zero;
            return flags;
        }
    }

    public class PhysicMaterial : Object { }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

    public class Rigidbody : Component
    {
        public bool isKinematic, useGravity = true, detectCollisions = true;
        public Vector3 velocity, angularVelocity;
        public float mass = 1, drag, angularDrag = 0.05f;
        public RigidbodyConstraints constraints;
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode) => velocity += mode == ForceMode.VelocityChange || mode == ForceMode.Impulse ? force / (mode == ForceMode.Impulse ? mass : 1) : force * Time.deltaTime / (mode == ForceMode.Force ? mass : 1);
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;
        public void Sleep() { velocity = Vector3.zero; }
        public void WakeUp() { }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers = true;
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();

        public static void IgnoreLayerCollision(int a, int b, bool ignore = true)
        {
            if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); } else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
        }
        public static bool GetIgnoreLayerCollision(int a, int b) => ignored.Contains((a, b));

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var go in EngineLoop.SceneObjects())
            {
                if (!go.activeInHierarchy || ((1 << go.layer) & layerMask) == 0) continue;
                foreach (var col in go.GetComponents<Collider>())
                {
                    if (!col.enabled || (col.isTrigger && !queriesHitTriggers)) continue;
                    if (col.Intersect(ray, out var dist, out var normal) && dist <= maxDistance)
                        hits.Add(new RaycastHit { collider = col, distance = dist, point = ray.GetPoint(dist), normal = normal });
                }
            }
            // The hits are sorted nearest first, whereas Unity's RaycastAll gives them in no set
            // order.
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => RaycastAll(new Ray(origin, direction), maxDistance, layerMask);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default;
            return hits.Length > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(ray, out _, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            var d = end - start;
            return Raycast(new Ray(start, d), out hitInfo, d.magnitude, layerMask);
        }
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) => Linecast(start, end, out _, layerMask);
    }
}
