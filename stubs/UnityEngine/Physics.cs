// Stand-in for the Unity engine's physics and camera, small and plain: sphere and box colliders whose size
// follows the object's scale, Rigidbody velocity moving bodies each fixed step, triggers, collisions with
// contact normals, Raycast and SphereCastAll against a layer mask, and an orthographic camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public struct ContactPoint
    {
        public Vector3 normal;
    }

    public class Collision
    {
        public ContactPoint[] contacts;
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        public Vector3 center;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal Vector3 WorldCenter => transform.TransformPoint(center);
        /// <summary>The point of this collider nearest to the given one (the point itself when inside).</summary>
        internal abstract Vector3 Closest(Vector3 point);
        internal abstract float Radius { get; }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override float Radius => radius * new[] { transform.lossyScale.x, transform.lossyScale.y, transform.lossyScale.z }.Max(Math.Abs);

        internal override Vector3 Closest(Vector3 point)
        {
            var offset = point - WorldCenter;
            return offset.magnitude <= Radius ? point : WorldCenter + offset.normalized * Radius;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal Vector3 HalfExtents => Vector3.Scale(size, transform.lossyScale) / 2;
        internal override float Radius => HalfExtents.magnitude;

        internal override Vector3 Closest(Vector3 point)
        {
            var local = Quaternion.Inverse(transform.rotation) * (point - WorldCenter);
            var h = HalfExtents;
            local = new Vector3(Mathf.Clamp(local.x, -Math.Abs(h.x), Math.Abs(h.x)), Mathf.Clamp(local.y, -Math.Abs(h.y), Math.Abs(h.y)),
                Mathf.Clamp(local.z, -Math.Abs(h.z), Math.Abs(h.z)));
            return WorldCenter + transform.rotation * local;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool isKinematic;
    }

    public static class Physics
    {
        public static Vector3 gravity = new(0, -9.81f, 0);
        private static readonly HashSet<(Collider, Collider)> touching = new();

        internal static void Reset() => touching.Clear();

        private static IEnumerable<Collider> Colliders(int layerMask = ~0) =>
            Host.All<Collider>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0);

        /// <summary>How far a overlaps b, and the direction that pushes a out of b; null when apart.</summary>
        private static (float depth, Vector3 normal)? Overlap(Collider a, Collider b)
        {
            if (a is BoxCollider && b is SphereCollider) return Overlap(b, a) is { } o ? (o.depth, -o.normal) : null;
            var centre = a.WorldCenter;
            if (a is BoxCollider && b is BoxCollider)
            {
                // Box against box is tested with the first box's bounding sphere.
                var nearest = b.Closest(centre);
                var gap = (centre - nearest).magnitude;
                return gap <= a.Radius ? (a.Radius - gap, gap > 1e-5f ? (centre - nearest) / gap : Vector3.up) : null;
            }
            var point = b.Closest(centre);
            var offset = centre - point;
            var distance = offset.magnitude;
            if (distance > a.Radius) return null;
            if (distance > 1e-5f) return (a.Radius - distance, offset / distance);
            // The centre is inside b: push out along the line from b's centre.
            var outward = (centre - b.WorldCenter).normalized;
            if (outward == Vector3.zero) outward = Vector3.up;
            return (a.Radius + (b.Closest(centre + outward * b.Radius * 2) - centre).magnitude, outward);
        }

        internal static void Step(float dt)
        {
            var bodies = Host.All<Rigidbody>().ToList();
            foreach (var body in bodies.Where(b => !b.isKinematic))
            {
                if (body.useGravity) body.velocity += gravity * dt;
                body.transform.position += body.velocity * dt;
            }

            var colliders = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var body in bodies)
            foreach (var own in body.GetComponentsInChildren<Collider>().Where(c => c.enabled))
            foreach (var other in colliders)
            {
                if (other.attachedRigidbody == body || now.Contains((other, own)) || Overlap(own, other) is not { } hit) continue;
                now.Add((own, other));
                bool entered = !touching.Contains((own, other)) && !touching.Contains((other, own));
                if (own.isTrigger || other.isTrigger)
                {
                    if (entered)
                    {
                        Host.SendToBody(own, "OnTriggerEnter", other);
                        Host.SendToBody(other, "OnTriggerEnter", own);
                    }
                    continue;
                }
                if (!body.isKinematic)
                {
                    body.transform.position += hit.normal * hit.depth;
                    var into = Vector3.Dot(body.velocity, hit.normal);
                    if (into < 0) body.velocity -= hit.normal * into;
                }
                // Only Enter messages are sent. touching is kept just to tell a new contact from
                // an ongoing one, so no Stay or Exit message is raised as in Unity.
                if (entered)
                {
                    Host.SendToBody(own, "OnCollisionEnter", new Collision { collider = other, contacts = new[] { new ContactPoint { normal = hit.normal } } });
                    Host.SendToBody(other, "OnCollisionEnter", new Collision { collider = own, contacts = new[] { new ContactPoint { normal = -hit.normal } } });
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            float best = maxDistance;
            foreach (var collider in Colliders(layerMask))
            {
                // March along the ray to the collider's nearest point; plain shapes meet it within a few steps.
                float travelled = 0;
                for (int i = 0; i < 64 && travelled <= best; i++)
                {
                    var point = ray.GetPoint(travelled);
                    var gap = (collider.Closest(point) - point).magnitude;
                    // A ray that starts inside a collider has a gap of 0 at once, so it hits that
                    // collider at distance 0; Unity's Raycast does not detect colliders that
                    // contain the origin.
                    if (gap < 1e-3f)
                    {
                        best = travelled;
                        hit = new RaycastHit { point = point, distance = travelled, collider = collider };
                        break;
                    }
                    travelled += gap;
                }
            }
            return hit.collider != null;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            // The sweep is sampled at steps of at most half the radius, not solved exactly. For
            // maxDistance 2 and radius 0.5, steps is 9, giving 10 samples about 0.22 apart. Each
            // collider reports its first sample within the radius, with that sample's distance and
            // the collider's nearest point.
            int steps = (int)Math.Ceiling(maxDistance / (radius / 2)) + 1;
            foreach (var collider in Colliders(layerMask))
                for (int i = 0; i <= steps; i++)
                {
                    var distance = maxDistance * i / steps;
                    var point = origin + direction.normalized * distance;
                    var nearest = collider.Closest(point);
                    if ((nearest - point).magnitude > radius) continue;
                    hits.Add(new RaycastHit { point = nearest, distance = distance, collider = collider });
                    break;
                }
            return hits.ToArray();
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect => (float)Screen.width / Screen.height;
        /// <summary>
        /// Ignores whether the camera is enabled; Unity's Camera.main takes the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Host.All<Camera>().FirstOrDefault(c => c.tag == "MainCamera");
        private float PixelsPerUnit => Screen.height / (2 * orthographicSize);

        /// <summary>
        /// This camera is always orthographic with its ray starting on the camera's own plane;
        /// Unity cameras default to perspective.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 screenPoint)
        {
            var origin = transform.position + transform.right * ((screenPoint.x - Screen.width / 2f) / PixelsPerUnit) +
                         transform.up * ((screenPoint.y - Screen.height / 2f) / PixelsPerUnit);
            return new Ray(origin, transform.forward);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var offset = position - transform.position;
            return new Vector3(Vector3.Dot(offset, transform.right) * PixelsPerUnit + Screen.width / 2f,
                Vector3.Dot(offset, transform.up) * PixelsPerUnit + Screen.height / 2f, Vector3.Dot(offset, transform.forward));
        }
    }
}
