// Stand-in for the Unity engine's physics (UnityEngine): Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider,
// CharacterController, Rigidbody, Collision, ContactPoint, PhysicMaterial, Physics and LayerMask. No simulation: colliders
// keep their settings, CharacterController.Move and Rigidbody.Move* just move the transform. Ray and line casts hit the
// enabled colliders of active objects (a plain test: a box collider as its box, a sphere as its sphere, a capsule or a
// character controller as its upright box; mesh colliders are never hit); sphere casts and overlaps find nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        /// <summary>
        /// Unlike Unity, where reading material gives the collider its own copy of sharedMaterial,
        /// material and sharedMaterial are two unrelated fields in this stub.
        /// </summary>
        public PhysicMaterial material;
        public PhysicMaterial sharedMaterial;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        /// <summary>
        /// Unlike Unity, which gives the world box around the collider's shape, this base bounds is
        /// an empty box at the transform position; only BoxCollider overrides it here.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            float d;
            Vector3 normal;
            if (!enabled || !gameObject.activeInHierarchy || !Hit(ray, out d, out normal) || d > distance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(d), normal = normal, distance = d, collider = this };
            return true;
        }

        /// <summary>The local box this collider is tested as (none: never hit).</summary>
        internal virtual bool LocalBox(out Vector3 center, out Vector3 size) { center = Vector3.zero; size = Vector3.zero; return false; }

        /// <summary>Distance along the ray to where it enters the collider (0 when it starts inside).</summary>
        internal virtual bool Hit(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.up;
            Vector3 center, size;
            if (!LocalBox(out center, out size)) return false;
            // The box in the object's space: the ray goes there, the distance is measured back in the world.
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 far = transform.InverseTransformPoint(ray.origin + ray.direction);
            Vector3 dir = far - o;
            Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
            float tMin = 0f, tMax = float.MaxValue;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(dir[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / dir[i], t2 = (hi[i] - o[i]) / dir[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tMin) { tMin = t1; axis = i; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            // A ray that starts inside the box hits at distance 0, keeping the default up normal
            // because axis stays -1; Unity's raycasts do not detect a collider that contains the
            // ray's origin.
            distance = tMin;
            if (axis >= 0)
            {
                Vector3 n = Vector3.zero;
                n[axis] = dir[axis] > 0f ? -1f : 1f;
                normal = transform.TransformDirection(n);
            }
            return true;
        }
        /// <summary>
        /// The argument is ignored and the transform position is returned, while Unity returns the
        /// point on the bounds closest to it.
        /// </summary>
        public Vector3 ClosestPointOnBounds(Vector3 position) { return transform.position; }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
        public override Bounds bounds
        {
            get
            {
                Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                Vector3 h = size * 0.5f;
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
                return b;
            }
        }

        internal override bool LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; return true; }
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal override bool Hit(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.up;
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            Vector3 c = transform.TransformPoint(center);
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction);
            float q = oc.sqrMagnitude - r * r;
            if (q > 0f && b > 0f) return false;
            float disc = b * b - q;
            if (disc < 0f) return false;
            // As with the box, an origin inside the sphere is a hit at distance 0 here, where
            // Unity reports no hit.
            distance = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
            normal = (ray.GetPoint(distance) - c).normalized;
            return true;
        }
    }

    public sealed class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override bool LocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            float d = radius * 2f, h = Mathf.Max(height, d);
            s = new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d);
            return radius > 0f;
        }
    }

    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
        public bool smoothSphereCollisions;
    }

    public sealed class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public Vector3 center = Vector3.zero;
        public float slopeLimit = 45f;

        internal override bool LocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            s = new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f);
            return radius > 0f && height > 0f;
        }
        public float stepOffset = 0.3f;
        public bool detectCollisions = true;
        Vector3 m_Velocity;

        /// <summary>
        /// Here isGrounded is always true and collisionFlags always None; in Unity both come from
        /// what the last Move touched.
        /// </summary>
        public bool isGrounded { get { return true; } }
        public Vector3 velocity { get { return m_Velocity; } }
        public CollisionFlags collisionFlags { get { return CollisionFlags.None; } }

        /// <summary>
        /// Unlike Unity's Move, which stops against colliders and slides along them, this one adds
        /// motion to the position with no collision.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            m_Velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            return CollisionFlags.None;
        }

        /// <summary>
        /// Unlike Unity's SimpleMove, this stub applies no gravity and always returns true; Unity
        /// returns whether the controller is grounded.
        /// </summary>
        public bool SimpleMove(Vector3 speed)
        {
            Move(new Vector3(speed.x, 0f, speed.z) * Time.deltaTime);
            return true;
        }
    }

    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126 }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2 }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float drag;
        public float angularDrag = 0.05f;
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public bool freezeRotation;
        public bool detectCollisions = true;
        public RigidbodyConstraints constraints;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public Vector3 centerOfMass;
        public float sleepVelocity;
        public float maxAngularVelocity = 7f;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>
        /// These set the transform at once, while Unity applies MovePosition and MoveRotation
        /// during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
        /// <summary>
        /// All force and torque calls ignore their arguments, and velocity and angularVelocity are
        /// never integrated, so a body moves only through MovePosition, the position setters or the
        /// transform.
        /// </summary>
        public void AddForce(Vector3 force) { }
        public void AddForce(Vector3 force, ForceMode mode) { }
        public void AddForce(float x, float y, float z) { }
        public void AddRelativeForce(Vector3 force) { }
        public void AddRelativeForce(Vector3 force, ForceMode mode) { }
        public void AddTorque(Vector3 torque) { }
        public void AddTorque(Vector3 torque, ForceMode mode) { }
        public void AddRelativeTorque(Vector3 torque) { }
        public void AddForceAtPosition(Vector3 force, Vector3 position) { }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { }
        public void Sleep() { }
        public void WakeUp() { }
        /// <summary>
        /// IsSleeping is always false and SweepTest never hits, whereas Unity tests the body's
        /// shape against the scene.
        /// </summary>
        public bool IsSleeping() { return false; }
        public bool SweepTest(Vector3 direction, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
        public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
    }

    public sealed class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f;
        public float staticFriction = 0.6f;
        public float bounciness;
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider thisCollider { get; set; }
        public Collider otherCollider { get; set; }
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; set; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public ContactPoint[] contacts { get; set; }
        public Vector3 impulse { get; set; }

        public Collision() { contacts = new ContactPoint[0]; }
    }

    public sealed class ControllerColliderHit
    {
        public CharacterController controller { get; set; }
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Vector3 moveDirection { get; set; }
        public float moveLength { get; set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public sealed class Physics
    {
        public const int kIgnoreRaycastLayer = 4;
        public const int kDefaultRaycastLayers = -5;
        public const int kAllLayers = -1;
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static readonly HashSet<long> s_Ignored = new HashSet<long>();

        public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit h; return Raycast(new Ray(origin, direction), out h, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit h; return Raycast(new Ray(origin, direction), out h, distance, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit h; return Raycast(new Ray(origin, direction), out h, distance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(new Ray(origin, direction), out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(new Ray(origin, direction), out hitInfo, distance, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask); }
        public static bool Raycast(Ray ray) { RaycastHit h; return Raycast(ray, out h, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, float distance) { RaycastHit h; return Raycast(ray, out h, distance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, float distance, int layerMask) { RaycastHit h; return Raycast(ray, out h, distance, layerMask); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (RaycastHit h in RaycastAll(ray, distance, layerMask))
            {
                if (found && h.distance >= hitInfo.distance) continue;
                hitInfo = h;
                found = true;
            }
            return found;
        }
        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Ray ray, float distance) { return RaycastAll(ray, distance, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (GameObject go in HeadlessEngine.AllLiveGameObjects())
            {
                if (((1 << go.layer) & layerMask) == 0 || !go.activeInHierarchy) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    RaycastHit h;
                    if (c != null && c.Raycast(ray, out h, distance)) hits.Add(h);
                }
            }
            return hits.ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) { return RaycastAll(new Ray(origin, direction)); }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance) { return RaycastAll(new Ray(origin, direction), distance); }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layermask) { return RaycastAll(new Ray(origin, direction), distance, layermask); }
        public static bool Linecast(Vector3 start, Vector3 end) { RaycastHit h; return Linecast(start, end, out h, DefaultRaycastLayers); }
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { RaycastHit h; return Linecast(start, end, out h, layerMask); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { return Linecast(start, end, out hitInfo, DefaultRaycastLayers); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { return Raycast(new Ray(start, end - start), out hitInfo, (end - start).magnitude, layerMask); }
        public static bool SphereCast(Ray ray, float radius) { return false; }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float distance, int layerMask) { return new RaycastHit[0]; }
        public static Collider[] OverlapSphere(Vector3 position, float radius) { return new Collider[0]; }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) { return new Collider[0]; }
        public static bool CheckSphere(Vector3 position, float radius) { return false; }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask) { return false; }
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius) { return false; }
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layermask) { return false; }

        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            long key = ((long)Mathf.Min(layer1, layer2) << 32) | (uint)Mathf.Max(layer1, layer2);
            if (ignore) s_Ignored.Add(key); else s_Ignored.Remove(key);
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return s_Ignored.Contains(((long)Mathf.Min(layer1, layer2) << 32) | (uint)Mathf.Max(layer1, layer2));
        }
        /// <summary>
        /// In this stub, IgnoreCollision does nothing, and IgnoreLayerCollision only records the
        /// pair for GetIgnoreLayerCollision, since nothing is simulated.
        /// </summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2) { }
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore) { }
    }

    /// <summary>Layer masks. Built-in layers keep their engine numbers; other layer names get numbers 8.. in order of first use.</summary>
    public struct LayerMask
    {
        static readonly List<string> s_Names = new List<string>(new string[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" });

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        /// <summary>
        /// Unity returns -1 for a name not defined in the project's layer settings; here an unknown
        /// name is appended as the next layer number until 32 exist.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_Names)
            {
                int i = s_Names.IndexOf(layerName);
                if (i >= 0) return i;
                if (s_Names.Count >= 32) return -1;
                s_Names.Add(layerName);
                return s_Names.Count - 1;
            }
        }

        public static string LayerToName(int layer)
        {
            lock (s_Names) return layer >= 0 && layer < s_Names.Count ? s_Names[layer] : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }
}
