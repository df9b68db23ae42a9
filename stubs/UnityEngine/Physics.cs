// Stand-in of the Unity engine's physics: Rigidbody, colliders, joints, collision data, rays,
// layer masks and the Physics queries. Plain, with no solver: every collider is its axis-aligned
// world bounds (from the transform and the collider's center/size/radius/height, a mesh collider
// from its mesh's bounds). Queries test rays, swept boxes and spheres against those bounds, with
// layer masks and triggers as the query asks. After FixedUpdate each body that is not kinematic
// takes gravity and the forces added to it, moves by its velocity and stops (sliding along the
// face) at colliders that are not triggers; there is no bounce, friction, turning (angular velocity
// is kept, not applied) or joint solving, but a body hinged to a body above it moves only with that
// one. Colliders that meet get OnTriggerEnter/Stay/Exit and, once per
// pair while they touch, OnCollisionEnter (relative velocity, one contact), sent to the collider's
// object and to its rigidbody's object as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    /// <summary>A mask of the 32 layers; layer names are Unity's built-in ones.</summary>
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] private int m_Mask;

        private static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(layerNames, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < layerNames.Length ? layerNames[layer] : ""; }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) { return Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction); }
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) { return Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction); }

        /// <summary>The nearest collider the ray enters within maxDistance; one that holds the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            if (direction.sqrMagnitude < 1e-12f || maxDistance < 0f) return false;
            var dir = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (var c in PhysicsWorld.Queried(layerMask, queryTriggerInteraction))
            {
                var b = c.bounds;
                if (!PhysicsWorld.RayBox(origin, dir, b.min, b.max, out float distance, out Vector3 normal) || distance < 0f) continue;
                if (distance > maxDistance + PhysicsWorld.Tolerance || distance >= best) continue;
                best = distance;
                hitInfo = new RaycastHit { point = origin + dir * distance, normal = normal, distance = distance, collider = c };
            }
            return hitInfo.collider != null;
        }

        /// <summary>A raycast from start to end.</summary>
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var line = end - start;
            if (line.sqrMagnitude < 1e-12f) { hitInfo = default; return false; }
            return Raycast(start, line, out hitInfo, line.magnitude, layerMask, queryTriggerInteraction);
        }

        /// <summary>True when the box (its world bounds under the orientation) overlaps a collider.</summary>
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layermask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var box = new Bounds(center, PhysicsWorld.WorldHalfExtents(halfExtents, orientation) * 2f);
            foreach (var c in PhysicsWorld.Queried(layermask, queryTriggerInteraction))
            {
                if (PhysicsWorld.Gap(box, c.bounds) < 0f) return true;
            }
            return false;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            foreach (var c in PhysicsWorld.Queried(layerMask, queryTriggerInteraction))
            {
                if (PhysicsWorld.SphereOverlaps(position, radius, c.bounds)) return true;
            }
            return false;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var result = new List<Collider>();
            foreach (var c in PhysicsWorld.Queried(layerMask, queryTriggerInteraction))
            {
                if (PhysicsWorld.SphereOverlaps(position, radius, c.bounds)) result.Add(c);
            }
            return result.ToArray();
        }

        /// <summary>Fills results with the colliders the sphere overlaps, as many as fit; returns how many.</summary>
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            int count = 0;
            foreach (var c in PhysicsWorld.Queried(layerMask, queryTriggerInteraction))
            {
                if (count >= results.Length) break;
                if (PhysicsWorld.SphereOverlaps(position, radius, c.bounds)) results[count++] = c;
            }
            return count;
        }

        /// <summary>Sweeps the box along direction and fills results with the colliders it meets, nearest
        /// first, as many as fit. As in Unity, a collider the box overlaps at the start is reported with
        /// distance 0, point zero and the normal opposite to the sweep.</summary>
        public static int BoxCastNonAlloc(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results, Quaternion orientation = default, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            if (direction.sqrMagnitude < 1e-12f || maxDistance < 0f) return 0;
            var dir = direction.normalized;
            var extents = PhysicsWorld.WorldHalfExtents(halfExtents, orientation);
            var hits = new List<RaycastHit>();
            foreach (var c in PhysicsWorld.Queried(layerMask, queryTriggerInteraction))
            {
                var b = c.bounds;
                if (!PhysicsWorld.RayBox(center, dir, b.min - extents, b.max + extents, out float distance, out Vector3 normal)) continue;
                if (distance < 0f)
                {
                    hits.Add(new RaycastHit { point = Vector3.zero, normal = -dir, distance = 0f, collider = c });
                    continue;
                }
                if (distance > maxDistance + PhysicsWorld.Tolerance) continue;
                hits.Add(new RaycastHit { point = b.ClosestPoint(center + dir * distance), normal = normal, distance = distance, collider = c });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++) results[i] = hits[i];
            return count;
        }
    }

    /// <summary>
    /// The stand-in's physics world (not Unity API): the colliders and bodies that exist, the geometry
    /// on their bounds, and the step the player loop runs after FixedUpdate.
    /// </summary>
    internal static class PhysicsWorld
    {
        /// <summary>Slack on distances compared in queries.</summary>
        internal const float Tolerance = 1e-4f;

        /// <summary>Gap a stopped body keeps from the face it met.</summary>
        private const float Skin = 0.001f;

        /// <summary>Non-trigger colliders this close (or overlapping) touch.</summary>
        private const float ContactOffset = 0.01f;

        /// <summary>How often a body that met a face slides on along it in one step.</summary>
        private const int MaxSlides = 3;

        private static readonly List<Collider> colliders = new List<Collider>();
        private static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        private static Dictionary<(int, int), Contact> contacts = new Dictionary<(int, int), Contact>();

        private class Contact
        {
            public Collider A;
            public Collider B;
            public bool Trigger;
        }

        internal static void Register(Collider collider) { colliders.Add(collider); }
        internal static void Register(Rigidbody body) { bodies.Add(body); }

        private static bool IsLive(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }
        private static bool IsLive(Rigidbody b) { return b != null && b.gameObject.activeInHierarchy; }

        /// <summary>The live colliders a query may hit: on a layer of the mask, triggers unless the
        /// query ignores them (UseGlobal hits them, Unity's default).</summary>
        internal static List<Collider> Queried(int layerMask, QueryTriggerInteraction query)
        {
            colliders.RemoveAll(c => c == null);
            var result = new List<Collider>();
            foreach (var c in colliders)
            {
                if (!IsLive(c) || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && query == QueryTriggerInteraction.Ignore) continue;
                result.Add(c);
            }
            return result;
        }

        /// <summary>
        /// Where a ray (unit direction) enters the box: the distance, negative when the origin is inside,
        /// and the normal of the face entered. False when the line misses the box or the box lies behind.
        /// </summary>
        internal static bool RayBox(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, out float distance, out Vector3 normal)
        {
            distance = float.NegativeInfinity;
            normal = Vector3.zero;
            float exit = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float o = origin[i], d = dir[i];
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < min[i] || o > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
                float near = Mathf.Min(t1, t2), far = Mathf.Max(t1, t2);
                if (near > distance) { distance = near; axis = i; }
                if (far < exit) exit = far;
            }
            if (distance > exit || exit < 0f) return false;
            if (axis >= 0)
            {
                normal[axis] = dir[axis] > 0f ? -1f : 1f;
            }
            return true;
        }

        /// <summary>The world bounds' half size of a box turned by the orientation (default: none).</summary>
        internal static Vector3 WorldHalfExtents(Vector3 halfExtents, Quaternion orientation)
        {
            var h = new Vector3(Mathf.Abs(halfExtents.x), Mathf.Abs(halfExtents.y), Mathf.Abs(halfExtents.z));
            if (orientation.x == 0f && orientation.y == 0f && orientation.z == 0f && orientation.w == 0f) return h;
            var ax = orientation * new Vector3(h.x, 0f, 0f);
            var ay = orientation * new Vector3(0f, h.y, 0f);
            var az = orientation * new Vector3(0f, 0f, h.z);
            return new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
        }

        /// <summary>The largest separation of two boxes along an axis: positive when apart, zero when
        /// touching, negative (the shallowest depth) when they overlap.</summary>
        internal static float Gap(Bounds a, Bounds b)
        {
            float gap = float.NegativeInfinity;
            for (int i = 0; i < 3; i++)
            {
                gap = Mathf.Max(gap, Mathf.Max(b.min[i] - a.max[i], a.min[i] - b.max[i]));
            }
            return gap;
        }

        internal static bool SphereOverlaps(Vector3 center, float radius, Bounds bounds)
        {
            return (bounds.ClosestPoint(center) - center).sqrMagnitude <= radius * radius;
        }

        /// <summary>
        /// One physics step of dt seconds: bodies that are not kinematic take gravity and their forces
        /// and move, stopping at non-trigger colliders; then colliders that met or parted get their
        /// messages.
        /// </summary>
        internal static void Step(float dt)
        {
            if (dt <= 0f) return;
            colliders.RemoveAll(c => c == null);
            bodies.RemoveAll(b => b == null);

            var live = colliders.Where(IsLive).ToList();
            var bodyOf = new Dictionary<Collider, Rigidbody>();
            foreach (var c in live) bodyOf[c] = c.attachedRigidbody;
            var solid = live.Where(c => !c.isTrigger).ToList();

            foreach (var body in bodies.Where(IsLive).ToList())
            {
                if (body.isKinematic || HeldByHinge(body))
                {
                    body.stepVelocity = body.velocity;
                    body.ClearForces();
                    continue;
                }
                body.Accelerate(dt);
                body.stepVelocity = body.velocity;
                Move(body, dt, solid, bodyOf);
            }

            UpdateContacts(live, bodyOf);
        }

        /// <summary>Moves a body by velocity·dt with the colliders that move with it: those under its
        /// transform but not under another body that is not kinematic (such a body moves on its own, so
        /// it is put back where it was). Where one meets a face, the body stops a skin away, loses the
        /// velocity into the face and slides on with the rest. No collider under its transform is an
        /// obstacle, nor one of a body jointed to it, nor one it already overlaps deeper than the skin (so it
        /// can get out).</summary>
        private static void Move(Rigidbody body, float dt, List<Collider> solid, Dictionary<Collider, Rigidbody> bodyOf)
        {
            var own = new List<Collider>();
            var obstacles = new List<Bounds>();
            foreach (var c in solid)
            {
                if (!c.transform.IsChildOf(body.transform))
                {
                    if (!Jointed(body, bodyOf[c])) obstacles.Add(c.bounds);
                }
                else if (!MovesOnItsOwn(c.transform, body))
                {
                    own.Add(c);
                }
            }
            var freeBodies = bodies.Where(b => b != body && IsLive(b) && !b.isKinematic && !HeldByHinge(b)
                && b.transform.IsChildOf(body.transform) && !MovesOnItsOwn(b.transform.parent, body)).ToList();
            var start = body.transform.position;
            var move = body.velocity * dt;
            for (int slide = 0; slide < MaxSlides && move.sqrMagnitude > 1e-12f; slide++)
            {
                float length = move.magnitude;
                var dir = move / length;
                float best = length;
                var bestNormal = Vector3.zero;
                foreach (var mine in own)
                {
                    var mb = mine.bounds;
                    foreach (var ob in obstacles)
                    {
                        if (!RayBox(mb.center, dir, ob.min - mb.extents, ob.max + mb.extents, out float distance, out Vector3 normal)) continue;
                        if (distance < -Skin || distance >= best || Vector3.Dot(dir, normal) >= 0f) continue;
                        best = Mathf.Max(distance, 0f);
                        bestNormal = normal;
                    }
                }
                if (bestNormal == Vector3.zero)
                {
                    body.transform.position += move;
                    break;
                }
                body.transform.position += dir * best + bestNormal * Skin;
                var rest = move - dir * best;
                move = rest - bestNormal * Vector3.Dot(rest, bestNormal);
                float into = Vector3.Dot(body.velocity, bestNormal);
                if (into < 0f) body.velocity -= bestNormal * into;
            }
            var moved = body.transform.position - start;
            foreach (var free in freeBodies) free.transform.position -= moved;
        }

        /// <summary>True for a body hinged to a body above it (a turret on its hull): the hinge keeps it
        /// where it is on that body, so it moves only with it.</summary>
        private static bool HeldByHinge(Rigidbody body)
        {
            return body.GetComponents<HingeJoint>().Any(j => j.connectedBody != null && body.transform.IsChildOf(j.connectedBody.transform));
        }

        /// <summary>True when a body that is not kinematic, other than top, sits on the transform or
        /// between it and top.</summary>
        private static bool MovesOnItsOwn(Transform transform, Rigidbody top)
        {
            for (var t = transform; t != null && t != top.transform; t = t.parent)
            {
                var b = t.GetComponent<Rigidbody>();
                if (b != null && !b.isKinematic && !HeldByHinge(b)) return true;
            }
            return false;
        }

        /// <summary>
        /// Pairs that touch now, against those of the last step: new ones enter, kept ones stay (triggers),
        /// parted ones exit (triggers). A pair needs a rigidbody on one side (for a collision, one that is
        /// not kinematic) and two different bodies that no joint connects. A pair lost because a collider was disabled or
        /// destroyed ends without a message, as in Unity.
        /// </summary>
        private static void UpdateContacts(List<Collider> live, Dictionary<Collider, Rigidbody> bodyOf)
        {
            var current = new Dictionary<(int, int), Contact>();
            var boundsOf = new Dictionary<Collider, Bounds>();
            foreach (var c in live) boundsOf[c] = c.bounds;
            foreach (var a in live)
            {
                var bodyA = bodyOf[a];
                if (bodyA == null) continue;
                var boundsA = boundsOf[a];
                foreach (var b in live)
                {
                    var bodyB = bodyOf[b];
                    if (a == b || bodyA == bodyB || Jointed(bodyA, bodyB)) continue;
                    var key = Key(a, b);
                    if (current.ContainsKey(key)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && bodyA.isKinematic && (bodyB == null || bodyB.isKinematic)) continue;
                    float gap = Gap(boundsA, boundsOf[b]);
                    if (trigger ? gap > 0f : gap > ContactOffset) continue;
                    current[key] = new Contact { A = a, B = b, Trigger = trigger };
                }
            }

            var previous = contacts;
            contacts = current;
            foreach (var pair in current)
            {
                var contact = pair.Value;
                bool kept = previous.TryGetValue(pair.Key, out var before) && before.Trigger == contact.Trigger;
                if (contact.Trigger)
                {
                    string message = kept ? "OnTriggerStay" : "OnTriggerEnter";
                    Send(contact.A, bodyOf[contact.A], message, contact.B);
                    Send(contact.B, bodyOf[contact.B], message, contact.A);
                }
                else if (!kept)
                {
                    Send(contact.A, bodyOf[contact.A], "OnCollisionEnter", MakeCollision(contact.A, contact.B, bodyOf));
                    Send(contact.B, bodyOf[contact.B], "OnCollisionEnter", MakeCollision(contact.B, contact.A, bodyOf));
                }
            }
            foreach (var pair in previous)
            {
                var contact = pair.Value;
                if (!contact.Trigger || current.ContainsKey(pair.Key) || !IsLive(contact.A) || !IsLive(contact.B)) continue;
                Send(contact.A, contact.A.attachedRigidbody, "OnTriggerExit", contact.B);
                Send(contact.B, contact.B.attachedRigidbody, "OnTriggerExit", contact.A);
            }
        }

        /// <summary>True when a joint on one body connects it to the other (a joint's bodies do not collide).</summary>
        private static bool Jointed(Rigidbody a, Rigidbody b)
        {
            if (a == null || b == null) return false;
            return a.GetComponents<Joint>().Any(j => j.connectedBody == b) || b.GetComponents<Joint>().Any(j => j.connectedBody == a);
        }

        private static (int, int) Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        /// <summary>The message goes to every script on the collider's object, and on its rigidbody's
        /// object when that is another one (disabled scripts get it too, as in Unity).</summary>
        private static void Send(Collider self, Rigidbody body, string message, object argument)
        {
            var go = self.gameObject;
            go.SendMessage(message, argument);
            if (body != null && body.gameObject != go) body.gameObject.SendMessage(message, argument);
        }

        /// <summary>
        /// What self's side receives: the other collider, the other's velocity relative to self's (both
        /// as they were before this step's stops), one contact on the face between the boxes with the
        /// normal pointing from the other toward self, and the impulse that stopping the approach takes.
        /// </summary>
        private static Collision MakeCollision(Collider self, Collider other, Dictionary<Collider, Rigidbody> bodyOf)
        {
            var selfBody = bodyOf[self];
            var otherBody = bodyOf[other];
            var selfVelocity = selfBody != null ? selfBody.stepVelocity : Vector3.zero;
            var otherVelocity = otherBody != null ? otherBody.stepVelocity : Vector3.zero;
            var relative = otherVelocity - selfVelocity;

            var a = self.bounds;
            var b = other.bounds;
            int axis = 0;
            float gap = float.NegativeInfinity;
            for (int i = 0; i < 3; i++)
            {
                float g = Mathf.Max(b.min[i] - a.max[i], a.min[i] - b.max[i]);
                if (g > gap) { gap = g; axis = i; }
            }
            var normal = Vector3.zero;
            normal[axis] = a.center[axis] >= b.center[axis] ? 1f : -1f;
            var point = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                point[i] = i == axis
                    ? (normal[axis] > 0f ? b.max[i] : b.min[i])
                    : (Mathf.Max(a.min[i], b.min[i]) + Mathf.Min(a.max[i], b.max[i])) * 0.5f;
            }

            float selfMass = selfBody != null && !selfBody.isKinematic ? selfBody.mass : 0f;
            float otherMass = otherBody != null && !otherBody.isKinematic ? otherBody.mass : 0f;
            float mass = selfMass > 0f && otherMass > 0f ? selfMass * otherMass / (selfMass + otherMass) : Mathf.Max(selfMass, otherMass);
            float approach = Mathf.Max(0f, Vector3.Dot(relative, normal));

            return new Collision
            {
                collider = other,
                relativeVelocity = relative,
                impulse = normal * (mass * approach),
                contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = self } }
            };
        }
    }

    public class PhysicMaterial : Object { }

    public class Rigidbody : Component
    {
        /// <summary>Velocity change per second (Force, Acceleration) and at once (Impulse, VelocityChange)
        /// added since the last physics step.</summary>
        [NonSerialized] private Vector3 addedAcceleration;
        [NonSerialized] private Vector3 addedVelocity;
        [NonSerialized] private Vector3 addedAngularAcceleration;
        [NonSerialized] private Vector3 addedAngularVelocity;

        /// <summary>The velocity the body had in the last step before it met anything.</summary>
        [NonSerialized] internal Vector3 stepVelocity;

        internal override void Attach(GameObject gameObject)
        {
            base.Attach(gameObject);
            PhysicsWorld.Register(this);
        }

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void MoveRotation(Quaternion rot) { rotation = rot; }

        /// <summary>Takes effect at the next physics step, as in Unity; a kinematic body ignores it.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { Add(force, mode, ref addedAcceleration, ref addedVelocity); }

        /// <summary>The force only: the stand-in does not turn bodies, so the lever gives no torque.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }

        /// <summary>Changes angularVelocity (the inertia taken as the mass); bodies are not turned by it.</summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { Add(torque, mode, ref addedAngularAcceleration, ref addedAngularVelocity); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(torque), mode); }
        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddRelativeTorque(new Vector3(x, y, z), mode); }

        private void Add(Vector3 value, ForceMode mode, ref Vector3 perSecond, ref Vector3 atOnce)
        {
            float m = Mathf.Max(mass, 1e-7f);
            switch (mode)
            {
                case ForceMode.Force: perSecond += value / m; break;
                case ForceMode.Acceleration: perSecond += value; break;
                case ForceMode.Impulse: atOnce += value / m; break;
                case ForceMode.VelocityChange: atOnce += value; break;
            }
        }

        internal void ClearForces()
        {
            addedAcceleration = addedVelocity = addedAngularAcceleration = addedAngularVelocity = Vector3.zero;
        }

        /// <summary>Gravity, the added forces, drag and the frozen axes, over dt seconds.</summary>
        internal void Accelerate(float dt)
        {
            var v = velocity + addedAcceleration * dt + addedVelocity;
            if (useGravity) v += Physics.gravity * dt;
            v *= Mathf.Clamp01(1f - drag * dt);
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            velocity = v;
            angularVelocity = (angularVelocity + addedAngularAcceleration * dt + addedAngularVelocity) * Mathf.Clamp01(1f - angularDrag * dt);
            ClearForces();
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }

        internal override void Attach(GameObject gameObject)
        {
            base.Attach(gameObject);
            PhysicsWorld.Register(this);
        }

        /// <summary>The Rigidbody on this object or the nearest parent, as Unity attaches it.</summary>
        public Rigidbody attachedRigidbody => gameObject != null ? GetComponentInParent<Rigidbody>() : null;

        /// <summary>World-space bounds of the collider's shape.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
        public Vector3 ClosestPoint(Vector3 position) { return bounds.ClosestPoint(position); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => Bounds.FromTransform(transform, center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds => Bounds.FromTransform(transform, center, Vector3.one * radius * 2f);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        public override Bounds bounds
        {
            get
            {
                var size = Vector3.one * radius * 2f;
                size[direction] = Mathf.Max(height, radius * 2f);
                return Bounds.FromTransform(transform, center, size);
            }
        }
    }

    public class MeshCollider : Collider
    {
        private Mesh m_Mesh;

        /// <summary>The mesh set on the collider, else the MeshFilter's, which Unity gives a mesh
        /// collider added beside one.</summary>
        public Mesh sharedMesh
        {
            get { return m_Mesh != null ? m_Mesh : GetComponent<MeshFilter>()?.sharedMesh; }
            set { m_Mesh = value; }
        }

        /// <summary>The mesh's bounds under the transform; without a mesh, a point.</summary>
        public override Bounds bounds => sharedMesh != null ? Bounds.FromTransform(transform, sharedMesh.bounds.center, sharedMesh.bounds.size) : base.bounds;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
    }

    public class HingeJoint : Joint { }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider thisCollider { get; set; }
    }

    /// <summary>What OnCollisionEnter receives: built by the physics step, or by a caller.</summary>
    public class Collision
    {
        public Vector3 relativeVelocity { get; set; }
        public Vector3 impulse { get; set; }
        public Collider collider { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => collider != null ? collider.transform : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public int contactCount => contacts.Length;
    }
}
