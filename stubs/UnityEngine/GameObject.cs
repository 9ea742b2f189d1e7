// Stand-in for UnityEngine.GameObject (Unity engine): named node of the scene tree holding components; activation drives the
// Awake/OnEnable/OnDisable messages (see HeadlessEngine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsTemplate;          // loaded prefab / clone under construction: never live
        internal bool m_ActiveCache;         // last activeInHierarchy the messages were sent for
        internal bool m_DontDestroyOnLoad;
        internal bool m_BeingDestroyed;
        string m_GoName;
        string m_Tag = "Untagged";

        /// <summary>
        /// layer is a plain field in this stub, so any int is kept; Unity's layer setter rejects
        /// values outside 0 to 31 with an error.
        /// </summary>
        public int layer;
        public bool isStatic;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            m_GoName = name;
            m_IsTemplate = HeadlessEngine.s_TemplateDepth > 0;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            HeadlessEngine.RegisterGameObject(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal override string GetName() { return m_GoName; }
        internal override void SetName(string value) { m_GoName = value; }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_Transform; } }

        /// <summary>
        /// Any string is stored here and CompareTag only compares strings; in Unity, setting or
        /// comparing a tag that is not defined in the tag manager reports an error.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        public bool CompareTag(string tag) { return m_Tag == tag; }

        // ---- activation ----
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy { get { return HeadlessEngine.ComputeActive(this); } }

        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            HeadlessEngine.RefreshTree(this);
        }

        public void SetActiveRecursively(bool state)
        {
            SetFlagRecursive(this, state);
            HeadlessEngine.RefreshTree(this);
        }

        static void SetFlagRecursive(GameObject go, bool state)
        {
            go.m_ActiveSelf = state;
            foreach (Transform c in go.m_Transform.m_Children) SetFlagRecursive(c.gameObject, state);
        }

        // ---- components ----
        public Component AddComponent(Type componentType)
        {
            return HeadlessEngine.AddComponent(this, componentType, true);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)HeadlessEngine.AddComponent(this, typeof(T), true);
        }

        /// <summary>Adds a component by class name; the class is looked up in every loaded assembly.</summary>
        public Component AddComponent(string className)
        {
            Type t = TypeResolver.FindComponentType(className);
            if (t == null)
            {
                Debug.LogError("AddComponent: the class named '" + className + "' could not be found.");
                return null;
            }
            return HeadlessEngine.AddComponent(this, t, true);
        }

        public Component GetComponent(Type type)
        {
            for (int i = 0; i < m_Components.Count; i++)
                if (type.IsInstanceOfType(m_Components[i])) return m_Components[i];
            return null;
        }

        public T GetComponent<T>()
        {
            Component c = GetComponent(typeof(T));
            if ((object)c == null) return default(T);
            return (T)(object)c;
        }

        public Component GetComponent(string type)
        {
            for (int i = 0; i < m_Components.Count; i++)
            {
                Type t = m_Components[i].GetType();
                if (t.Name == type || t.FullName == type) return m_Components[i];
            }
            return null;
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> r = new List<Component>();
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) r.Add(c);
            return r.ToArray();
        }

        public T[] GetComponents<T>()
        {
            List<T> r = new List<T>();
            foreach (Component c in m_Components) if (c is T) r.Add((T)(object)c);
            return r.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in m_Components) if (c is T) results.Add((T)(object)c);
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return FindInChildren(this, type, includeInactive);
        }

        static Component FindInChildren(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !HeadlessEngine.ComputeActiveChain(go)) return null;
            Component c = go.GetComponent(type);
            if ((object)c != null) return c;
            foreach (Transform child in go.m_Transform.m_Children)
            {
                c = FindInChildren(child.gameObject, type, includeInactive);
                if ((object)c != null) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = GetComponentInChildren(typeof(T), includeInactive);
            if ((object)c == null) return default(T);
            return (T)(object)c;
        }

        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> r = new List<Component>();
            CollectInChildren(this, type, includeInactive, r);
            return r.ToArray();
        }

        static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> r)
        {
            if (!includeInactive && !HeadlessEngine.ComputeActiveChain(go)) return;
            foreach (Component c in go.m_Components) if (type.IsInstanceOfType(c)) r.Add(c);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) CollectInChildren(child.gameObject, type, includeInactive, r);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            Component[] all = GetComponentsInChildren(typeof(T), includeInactive);
            T[] r = new T[all.Length];
            for (int i = 0; i < all.Length; i++) r[i] = (T)(object)all[i];
            return r;
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            result.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public void GetComponentsInChildren<T>(List<T> result) { GetComponentsInChildren<T>(false, result); }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                if (!HeadlessEngine.ComputeActiveChain(t.gameObject)) continue;
                Component c = t.gameObject.GetComponent(type);
                if ((object)c != null) return c;
            }
            return null;
        }

        public T GetComponentInParent<T>()
        {
            Component c = GetComponentInParent(typeof(T));
            if ((object)c == null) return default(T);
            return (T)(object)c;
        }

        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            List<Component> r = new List<Component>();
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                if (!includeInactive && !HeadlessEngine.ComputeActiveChain(t.gameObject)) continue;
                foreach (Component c in t.gameObject.m_Components) if (type.IsInstanceOfType(c)) r.Add(c);
            }
            return r.ToArray();
        }

        public Component[] GetComponentsInParent(Type type) { return GetComponentsInParent(type, false); }

        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            Component[] all = GetComponentsInParent(typeof(T), includeInactive);
            T[] r = new T[all.Length];
            for (int i = 0; i < all.Length; i++) r[i] = (T)(object)all[i];
            return r;
        }

        // ---- engine component shortcuts ----
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = MessageInvoker.SendToObject(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = m_Transform; t != null; t = t.parent)
                if (MessageInvoker.SendToObject(t.gameObject, methodName, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = Broadcast(this, methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        static bool Broadcast(GameObject go, string methodName, object parameter)
        {
            if (!HeadlessEngine.ComputeActiveChain(go)) return false;
            bool received = MessageInvoker.SendToObject(go, methodName, parameter);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (Broadcast(child.gameObject, methodName, parameter)) received = true;
            return received;
        }

        // ---- finding ----
        /// <summary>Finds an active object by name, or by path ("/GUI/UI Root/Camera" from a root, "a/b" below any object named a).</summary>
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') >= 0)
            {
                bool fromRoot = name.StartsWith("/");
                string path = fromRoot ? name.Substring(1) : name;
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                string rest = slash < 0 ? null : path.Substring(slash + 1);
                IEnumerable<GameObject> candidates = fromRoot ? HeadlessEngine.s_Roots.ToArray() : HeadlessEngine.AllLiveGameObjects();
                foreach (GameObject go in candidates)
                {
                    if (go.name != first) continue;
                    Transform t = rest == null ? go.transform : go.transform.Find(rest);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in HeadlessEngine.AllLiveGameObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        /// <summary>
        /// An unknown tag simply gives null in this stub, whereas Unity throws a UnityException
        /// when the tag is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in HeadlessEngine.AllLiveGameObjects())
                if (go.m_Tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> r = new List<GameObject>();
            foreach (GameObject go in HeadlessEngine.AllLiveGameObjects())
                if (go.m_Tag == tag && go.activeInHierarchy) r.Add(go);
            return r.ToArray();
        }

        /// <summary>
        /// Every shape other than Sphere, Capsule and Cylinder gets a BoxCollider here, so Plane
        /// and Quad get one too, where Unity gives them a MeshCollider; this stub also assigns no
        /// mesh to the MeshFilter and no material to the renderer.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else if (type == PrimitiveType.Capsule || type == PrimitiveType.Cylinder) go.AddComponent<CapsuleCollider>();
            else go.AddComponent<BoxCollider>();
            return go;
        }
    }
}
