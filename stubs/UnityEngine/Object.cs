// Stand-in for UnityEngine's Object and GameObject: a plain object model (names, components, hierarchy,
// activation, tags, Find, Instantiate as a deep copy, Destroy at the end of the frame), not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Each Object gets an id from a static counter and a destroyed flag, and both == and the bool
    /// conversion treat a destroyed object as null. GameObject keeps a list of components with its
    /// own Transform attached first, and it is active only while its own flag and every parent's
    /// flag are set. It hands registration, awakening, destruction, cloning, messaging and scene
    /// searches to EngineHost.
    /// </summary>
    public class Object
    {
        static int s_nextId = 1;
        internal int instanceId = s_nextId++;
        internal bool destroyed;
        string m_name = "";

        public virtual string name { get { return m_name; } set { m_name = value; } }
        public int GetInstanceID() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        /// <summary>
        /// Unity's Equals treats a destroyed Object as equal to null, as its == does, but this stub
        /// compares references only, so a destroyed object's Equals(null) gives false.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return instanceId; }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        // As Unity: a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null), bn = ReferenceEquals(b, null);
            if (an && bn) return true;
            if (bn) return a.destroyed;
            if (an) return b.destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (obj) EngineHost.QueueDestroy(obj, t);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object Instantiate(Object original) { return EngineHost.Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return EngineHost.Clone(original, position, rotation);
        }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
                return EngineHost.SceneObjects().Where(g => g.activeInHierarchy).ToArray();
            Component[] found = EngineHost.SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
            // As Unity, the array is of the type asked for, so `as T[]` works on it.
            Array typed = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Length);
            Array.Copy(found, typed, found.Length);
            return (Object[])typed;
        }

        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.instanceId = s_nextId++;
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        internal bool isAsset;
        internal bool keepOnLoad;
        readonly Transform m_transform;
        string m_tag = "Untagged";
        /// <summary>
        /// Any int is kept here, whereas Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = EngineHost.buildingAssets;
            m_transform = new Transform();
            Attach(m_transform);
            EngineHost.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_transform; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined.
        /// </summary>
        public string tag { get { return m_tag; } set { m_tag = value; } }
        public bool CompareTag(string tag) { return m_tag == tag; }

        public bool activeSelf { get { return activeFlag; } }
        public bool activeInHierarchy
        {
            get { return activeFlag && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
        }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            EngineHost.ChangeHierarchy(this, () => activeFlag = value);
        }
        public void SetActiveRecursively(bool state)
        {
            EngineHost.ChangeHierarchy(this, () => SetFlagRecursively(this, state));
        }
        static void SetFlagRecursively(GameObject go, bool state)
        {
            go.activeFlag = state;
            foreach (Transform child in go.transform) SetFlagRecursively(child.gameObject, state);
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            components.Add(c);
            if (!isAsset && !EngineHost.suspendAwake && activeInHierarchy) EngineHost.Awaken(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            EngineHost.InitSerializedFields(c, 0);
            Attach(c);
            return c;
        }
        public Component AddComponent(string className) { return AddComponent(EngineHost.FindType(className)); }

        IEnumerable<Component> Live() { return components.Where(c => !c.destroyed); }
        public T GetComponent<T>() { return Live().OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return Live().FirstOrDefault(type.IsInstanceOfType); }
        public Component GetComponent(string type) { return Live().FirstOrDefault(c => c.GetType().Name == type); }
        public T[] GetComponents<T>() { return Live().OfType<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return Live().Where(type.IsInstanceOfType).ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Subtree(includeInactive).SelectMany(g => g.Live()).OfType<T>().ToArray();
        }

        internal IEnumerable<GameObject> Subtree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in m_transform)
                foreach (GameObject g in child.gameObject.Subtree(includeInactive)) yield return g;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (activeInHierarchy) EngineHost.Send(new[] { this }, methodName, value, options);
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            EngineHost.Send(Subtree(false).ToList(), methodName, value, options);
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public GUIText guiText { get { return GetComponent<GUIText>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in EngineHost.SceneObjects().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    Transform found = root.transform.Find(parts[1]);
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            return EngineHost.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        /// <summary>
        /// A tag that is not defined simply matches nothing here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineHost.SceneObjects().Where(g => g.m_tag == tag && g.activeInHierarchy).ToArray();
        }
    }
}
