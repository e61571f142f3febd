// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform and the inspector attributes): the engine is not available here. Objects live in the one scene
// that Engine runs; destroyed objects compare equal to null, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class Object
    {
        static int nextId;
        int id = --nextId;
        internal bool destroyed;
        string objName = "";

        public virtual string name { get => objName; set => objName = value; }
        public HideFlags hideFlags;
        public int GetInstanceID() => id;

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && !this;
        public override int GetHashCode() => id;
        public override string ToString() => name;

        internal Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.id = --nextId;
            copy.name = name + "(Clone)";
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Engine.Clone(original, true, position, rotation);
        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Engine.FindObjectOfType(type);
        /// <summary>The components of type T on active objects, enabled or not.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.FindAll(o => !o.destroyed && o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.go = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!r.m_Type0.IsAbstract && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (activeInHierarchy) Engine.Activate(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() => components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();
        public T GetComponentInChildren<T>()
        {
            var all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }
        /// <summary>This object's components and those of its children, depth first: active ones only unless includeInactive.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            foreach (var c in go.components) if (c is T t) list.Add(t);
            foreach (var child in go.transform.children)
                if (includeInactive || child.gameObject.activeSelf) Collect(child.gameObject, list, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent<T>() is T found && found != null) return found;
            return default;
        }

        /// <summary>Calls the named method on every MonoBehaviour of this object, as the UI kit's events do.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb) Engine.Send(mb, methodName, value);
        }

        /// <summary>
        /// Matches the whole name only. Unity's GameObject.Find also accepts a slash-separated path
        /// down the hierarchy, which this stub never matches.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.Find(o => !o.destroyed && o.activeInHierarchy && o.name == name);
        /// <summary>
        /// This stub keeps no list of tags, so an undefined tag simply finds nothing, whereas Unity
        /// throws for a tag that is not defined.
        /// </summary>
        public static GameObject FindWithTag(string tag) => Engine.objects.Find(o => !o.destroyed && o.activeInHierarchy && o.tag == tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go.name; set => go.name = value; }
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && go.activeInHierarchy && !destroyed)
                    Engine.Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.coroutines.ForEach(c => { if (c.root == routine) c.done = true; });
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        /// <summary>Calls the named method, private ones too, after delay seconds of scaled time.</summary>
        public void Invoke(string methodName, float delay) =>
            Engine.invokes.Add(new Engine.Pending { owner = this, method = methodName, at = Time.time + delay });
        public bool IsInvoking(string methodName) => Engine.invokes.Exists(p => p.owner == this && p.method == methodName);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float resumeAt;
        internal bool done;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentT;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value); }
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (newParent == parentT) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = go.activeInHierarchy;
            parentT?.children.Remove(this);
            parentT = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent ? newParent.lossyScale : Vector3.one;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            if (wasActive != go.activeInHierarchy) Engine.ActiveChanged(go, !wasActive);
        }

        public Transform root => parentT == null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);
        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        /// <summary>
        /// Scales each axis by lossyScale before rotating. Under a rotated parent with non-uniform
        /// scale, the result differs from Unity's full matrix product, which can skew.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }
        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Takes one type only; Unity's RequireComponent also has constructors for two or three
        /// types, which fill m_Type1 and m_Type2.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
