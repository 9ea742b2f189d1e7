// Stand-in for the Unity engine's physics (UnityEngine): Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider,
// CharacterController, Rigidbody, Collision, ContactPoint, PhysicMaterial, Physics and LayerMask. No simulation: casts hit
// nothing, colliders keep their settings, CharacterController.Move and Rigidbody.Move* just move the transform.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;
        public PhysicMaterial sharedMaterial;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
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
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
    }

    public sealed class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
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
        public float stepOffset = 0.3f;
        public bool detectCollisions = true;
        Vector3 m_Velocity;

        public bool isGrounded { get { return true; } }
        public Vector3 velocity { get { return m_Velocity; } }
        public CollisionFlags collisionFlags { get { return CollisionFlags.None; } }

        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            m_Velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            return CollisionFlags.None;
        }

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

        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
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

        public static bool Raycast(Vector3 origin, Vector3 direction) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
        public static bool Raycast(Ray ray) { return false; }
        public static bool Raycast(Ray ray, float distance) { return false; }
        public static bool Raycast(Ray ray, float distance, int layerMask) { return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
        public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
        public static RaycastHit[] RaycastAll(Ray ray, float distance) { return new RaycastHit[0]; }
        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return new RaycastHit[0]; }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) { return new RaycastHit[0]; }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance) { return new RaycastHit[0]; }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layermask) { return new RaycastHit[0]; }
        public static bool Linecast(Vector3 start, Vector3 end) { return false; }
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { return false; }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { hitInfo = new RaycastHit(); return false; }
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
