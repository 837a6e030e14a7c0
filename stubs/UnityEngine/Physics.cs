// Stand-in of the Unity engine, not the engine itself: plain-geometry physics queries over box,
// sphere and capsule colliders (boxes axis-aligned, casts as swept spheres). As in the engine,
// queries see a collider where it stood when it was added or when physics last stepped.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public enum SimulationMode
    {
        FixedUpdate,
        Update,
        Script
    }

    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        /// <summary>
        /// Unity's RaycastHit has a public normal, but here the normal is internal, so code outside
        /// this assembly cannot read it.
        /// </summary>
        internal Vector3 Normal;
    }

    public abstract class Collider : Component
    {
        public bool isTrigger { get; set; }

        /// <summary>Where physics last saw the transform.</summary>
        internal Vector3 Position { get; private set; }

        internal void Sync() => Position = transform.position;

        /// <summary>Distance from a point to the shape, zero inside it, with the closest point.</summary>
        internal abstract float Distance(Vector3 point, out Vector3 closest);

        protected static float RoundDistance(Vector3 point, Vector3 center, float radius, out Vector3 closest)
        {
            var offset = point - center;
            float length = offset.magnitude;
            closest = length <= radius ? point : center + offset / length * radius;
            return Math.Max(0, length - radius);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);

        internal override float Distance(Vector3 point, out Vector3 closest)
        {
            // The transform's scale is ignored here, unlike Unity, which scales a box's center and
            // size by it.
            var min = Position + center - size / 2;
            var max = Position + center + size / 2;
            closest = new Vector3(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y), Mathf.Clamp(point.z, min.z, max.z));
            return (point - closest).magnitude;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        /// <summary>
        /// Radius and center are used as set, whereas Unity scales them by the transform's scale,
        /// the radius by its largest axis.
        /// </summary>
        internal override float Distance(Vector3 point, out Vector3 closest) => RoundDistance(point, Position + center, radius, out closest);
    }

    /// <summary>
    /// An upright capsule centred on its transform. Move stops short of a collider in its way and
    /// slides once along it.
    /// </summary>
    public class CharacterController : Collider
    {
        /// <summary>
        /// The skin width is a fixed constant here, while Unity's CharacterController lets
        /// skinWidth be set.
        /// </summary>
        private const float SkinWidth = 0.01f;

        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        private float HalfSegment => Math.Max(0, height / 2 - radius);

        internal override float Distance(Vector3 point, out Vector3 closest)
        {
            float y = Mathf.Clamp(point.y, Position.y - HalfSegment, Position.y + HalfSegment);
            return RoundDistance(point, new Vector3(Position.x, y, Position.z), radius, out closest);
        }

        public CollisionFlags Move(Vector3 motion)
        {
            var flags = CollisionFlags.None;
            var position = transform.position;
            for (int pass = 0; pass < 2 && motion.sqrMagnitude > 1e-12f; pass++)
            {
                float length = motion.magnitude;
                var direction = motion / length;
                var up = Vector3.up * HalfSegment;
                var hit = Physics.Cast(position - up, position + up, radius, direction, length,
                        c => c != this && !c.isTrigger && !Physics.GetIgnoreLayerCollision(gameObject.layer, c.gameObject.layer))
                    .Where(h => h.distance > 0).OrderBy(h => h.distance).FirstOrDefault();
                if (hit.collider == null)
                {
                    position += motion;
                    break;
                }
                float travel = Math.Max(0, hit.distance - SkinWidth);
                position += direction * travel;
                flags |= hit.Normal.y > 0.7f ? CollisionFlags.Below : hit.Normal.y < -0.7f ? CollisionFlags.Above : CollisionFlags.Sides;
                var rest = direction * (length - travel);
                motion = rest - hit.Normal * Vector3.Dot(rest, hit.Normal);
            }
            transform.position = position;
            Sync();
            return flags;
        }
    }

    public static class Physics
    {
        private const int DefaultRaycastLayers = ~(1 << 2);
        private static readonly bool[,] IgnoredCollisions = new bool[32, 32];

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => IgnoredCollisions[layer1, layer2];

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) =>
            IgnoredCollisions[layer1, layer2] = IgnoredCollisions[layer2, layer1] = ignore;

        public static SimulationMode simulationMode { get; set; } = SimulationMode.FixedUpdate;

        /// <summary>Steps the physics, as the engine does only in Script mode.</summary>
        public static void Simulate(float step)
        {
            // The step argument is ignored and nothing moves or collides: colliders only take
            // their transforms' current positions, whereas Unity advances the whole simulation by
            // step seconds.
            if (simulationMode == SimulationMode.Script) Step();
        }

        /// <summary>Every collider is seen where its transform is now.</summary>
        internal static void Step()
        {
            foreach (var collider in Colliders(~0, QueryTriggerInteraction.Collide)) collider.Sync();
        }

        internal static void Reset() => Array.Clear(IgnoredCollisions, 0, IgnoredCollisions.Length);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) =>
            Raycast(origin, direction, out _, maxDistance);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers) =>
            CapsuleCast(origin, origin, 0, direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);

        public static bool CheckSphere(Vector3 position, float radius, int layerMask) =>
            OverlapCapsuleNonAlloc(position, position, radius, new Collider[1], layerMask) > 0;

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Overlap(position, position, radius, results, layerMask, queryTriggerInteraction);

        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask) =>
            Overlap(point0, point1, radius, results, layerMask, QueryTriggerInteraction.UseGlobal);

        /// <summary>Colliders that the capsule overlaps at its start are not reported.</summary>
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = Cast(point1, point2, radius, direction, maxDistance, c => Matches(c, layerMask, queryTriggerInteraction))
                .Where(h => h.distance > 0).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        /// <summary>Colliders that the capsule overlaps at its start are reported at distance zero
        /// with a zero point, as the engine does.</summary>
        public static int CapsuleCastNonAlloc(Vector3 point1, Vector3 point2, float radius, Vector3 direction, RaycastHit[] results,
            float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            int count = 0;
            foreach (var hit in Cast(point1, point2, radius, direction, maxDistance, c => Matches(c, layerMask, queryTriggerInteraction)).Take(results.Length))
                results[count++] = hit;
            return count;
        }

        private static int Overlap(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask, QueryTriggerInteraction query)
        {
            int count = 0;
            foreach (var collider in Colliders(layerMask, query))
            {
                if (count == results.Length) break;
                if (Spheres(point0, point1, radius).Any(center => collider.Distance(center, out _) <= radius)) results[count++] = collider;
            }
            return count;
        }

        private static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction query) =>
            Engine.Objects.SelectMany(go => go.GetComponents<Collider>()).Where(c => Matches(c, layerMask, query));

        private static bool Matches(Collider collider, int layerMask, QueryTriggerInteraction query) =>
            (layerMask & (1 << collider.gameObject.layer)) != 0 && (query != QueryTriggerInteraction.Ignore || !collider.isTrigger);

        // A capsule as spheres along its axis, no farther apart than its radius.
        private static IEnumerable<Vector3> Spheres(Vector3 point0, Vector3 point1, float radius)
        {
            int steps = (int)Math.Ceiling(Vector3.Distance(point0, point1) / Math.Max(radius, 0.05f));
            for (int i = 0; i <= steps; i++) yield return steps == 0 ? point0 : point0 + (point1 - point0) * ((float)i / steps);
        }

        /// <summary>
        /// Sweeps the capsule's spheres along the direction by sphere tracing; a collider that one
        /// of them overlaps at the start is given at distance zero.
        /// </summary>
        internal static IEnumerable<RaycastHit> Cast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance, Func<Collider, bool> filter)
        {
            direction = direction.normalized;
            var spheres = Spheres(point1, point2, radius).ToList();
            foreach (var collider in Colliders(~0, QueryTriggerInteraction.Collide).Where(filter).ToList())
            {
                if (spheres.Any(center => collider.Distance(center, out _) <= radius))
                {
                    yield return new RaycastHit { collider = collider, Normal = -direction };
                    continue;
                }
                RaycastHit? best = null;
                foreach (var center in spheres)
                {
                    float travelled = 0;
                    for (int i = 0; i < 200 && travelled <= maxDistance; i++)
                    {
                        var position = center + direction * travelled;
                        float gap = collider.Distance(position, out var closest) - radius;
                        if (gap < 1e-4f)
                        {
                            if (best == null || travelled < best.Value.distance)
                                best = new RaycastHit { collider = collider, distance = Math.Max(travelled, 1e-5f), point = closest, Normal = (position - closest).normalized };
                            break;
                        }
                        travelled += gap;
                    }
                }
                if (best != null) yield return best.Value;
            }
        }
    }
}
