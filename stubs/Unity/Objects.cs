// Stand-in for the Unity engine (UnityEngine): a plain replacement with only the members the mod calls; not the real engine.
// Object model: Object (fake null), GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject, Transform,
// RectTransform, Instantiate/Destroy, the registry of live objects, Time, Application, Resources and EngineHost.
// A GameObject gets a RectTransform instead of a Transform with `new GameObject(name, typeof(RectTransform))` or with
// `AddComponent<RectTransform>()`, which replaces the plain Transform (same pose, parent and children).
// Unity messages (Awake, Start, Update, OnDestroy) are found by name on the type or a base type; an exception thrown
// by one is written to the error output and the frame goes on, as the engine logs it and carries on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None, InstanceID }

    public class Object
    {
        internal static readonly List<Object> registry = new List<Object>();
        static int nextId, deadCount;
        readonly int instanceId;
        string objName = "";
        internal bool destroyed;

        public Object() { instanceId = ++nextId; registry.Add(this); }

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => objName;
        internal virtual void SetName(string value) => objName = value;
        public int GetInstanceID() => instanceId;
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool Dead(Object o) => o is null || o.destroyed;
        public static implicit operator bool(Object exists) => !Dead(exists);
        public static bool operator ==(Object x, Object y) => Dead(x) || Dead(y) ? Dead(x) && Dead(y) : ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);

        internal static IEnumerable<Object> Live()
        {
            if (deadCount > 1024 && deadCount > registry.Count / 2) { registry.RemoveAll(o => o.destroyed); deadCount = 0; }
            return registry.Where(o => !o.destroyed);
        }

        internal void MarkDestroyed() { if (!destroyed) { destroyed = true; deadCount++; OnMarkedDestroyed(); } }
        internal virtual void OnMarkedDestroyed() { }
        internal virtual void DestroyNow() => MarkDestroyed();

        /// <summary>
        /// Destroy runs at once in this stub, exactly like DestroyImmediate, unlike Unity, which
        /// defers destruction to the end of the current frame so the object still counts as alive
        /// until then.
        /// </summary>
        public static void Destroy(Object obj) => DestroyImmediate(obj);
        public static void DestroyImmediate(Object obj) { if (!Dead(obj)) obj.DestroyNow(); }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object =>
            Live().OfType<T>().Where(o => o is GameObject g ? g.activeInHierarchy : o is not Component c || c.gameObject.activeInHierarchy).ToArray();

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Clone(original, null, (position, rotation));
    }

    /// <summary>Finds and calls Unity messages by name (private, protected or public; on the type or a base type).</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string message)
        {
            if (cache.TryGetValue((type, message), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(Flags).FirstOrDefault(x => x.Name == message && x.GetParameters().Length == 0 && !x.IsGenericMethodDefinition);
            return cache[(type, message)] = m;
        }

        internal static void Send(object target, string message)
        {
            var m = Find(target.GetType(), message);
            if (m == null) return;
            try { m.Invoke(target, null); }
            catch (TargetInvocationException e) { Console.Error.WriteLine("Exception in " + target.GetType().Name + "." + message + ": " + e.InnerException); }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        Transform trans;
        bool active = true;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            trans = components != null && components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(trans);
            if (components != null) foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        void Attach(Component c) { c.go = this; components.Add(c); }

        public Transform transform => trans;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (trans.parentT == null || trans.parentT.gameObject.activeInHierarchy);

        internal void SetActiveSilently(bool value) => active = value;
        /// <summary>
        /// Activating or deactivating sends no OnEnable or OnDisable here, unlike Unity; the only
        /// message raised is Awake, for components not yet awoken once the object becomes active in
        /// hierarchy.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (activeInHierarchy) Wake();
        }

        /// <summary>Awakes every not yet awoken component of this hierarchy that is active in hierarchy.</summary>
        internal void Wake()
        {
            if (destroyed || !activeInHierarchy) return;
            foreach (var c in components.ToArray()) c.WakeOnce();
            foreach (var child in trans.children.ToArray()) child.gameObject.Wake();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && trans is not RectTransform) ReplaceTransform(new RectTransform());
                return trans;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy) c.WakeOnce();
            return c;
        }

        void ReplaceTransform(Transform nt)
        {
            var old = trans;
            nt.localPosition = old.localPosition; nt.localRotation = old.localRotation; nt.localScale = old.localScale;
            nt.parentT = old.parentT;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = nt;
            foreach (var ch in old.children) { ch.parentT = nt; nt.children.Add(ch); }
            old.children.Clear(); old.parentT = null;
            nt.go = this; components[components.IndexOf(old)] = nt; trans = nt;
            old.MarkDestroyed();
        }

        internal static bool Match<T>(Component c) => c is T && !c.destroyed;

        public T GetComponent<T>() { foreach (var c in components) if (Match<T>(c)) return (T)(object)c; return default; }
        public T[] GetComponents<T>() => components.Where(Match<T>).Cast<T>().ToArray();

        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in trans.children.ToArray())
                foreach (var g in child.gameObject.Tree(includeInactive)) yield return g;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            Tree(includeInactive).SelectMany(g => g.components.ToArray()).Where(Match<T>).Cast<T>().ToArray();

        internal override void DestroyNow()
        {
            foreach (var child in trans.children.ToArray()) child.gameObject.DestroyNow();
            foreach (var c in components.ToArray().Reverse()) if (c is not Transform) c.DestroyNow();
            if (trans.parentT != null) trans.parentT.children.Remove(trans);
            trans.parentT = null;
            trans.MarkDestroyed();
            MarkDestroyed();
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        internal override string GetName() => go?.name ?? "";
        internal override void SetName(string value) => go.name = value;

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);

        internal void WakeOnce()
        {
            if (awoken || destroyed) return;
            awoken = true;
            Messages.Send(this, "Awake");
        }

        internal override void DestroyNow()
        {
            if (this is Transform) return; // the engine refuses to destroy a Transform on its own
            if (awoken) Messages.Send(this, "OnDestroy");
            go?.components.Remove(this);
            MarkDestroyed();
        }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;
        /// <summary>
        /// Setting enabled only stores the flag in this stub; Unity also sends OnEnable or
        /// OnDisable to the behaviour when the value changes.
        /// </summary>
        public bool enabled { get => isEnabled; set => isEnabled = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Behaviours in creation order (EngineHost.Step walks a snapshot of it).</summary>
        internal static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
        internal bool started;
        public MonoBehaviour() { all.Add(this); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            // Only Awake is sent on creation here, while Unity also sends OnEnable to a new
            // ScriptableObject.
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Messages.Send(so, "Awake");
            return so;
        }
        internal override void DestroyNow() { Messages.Send(this, "OnDestroy"); MarkDestroyed(); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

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
        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            var q = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentT == null ? q : parentT.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = (parentT == null ? p : parentT.InverseTransformPoint(p)) - localPosition;
            q = Quaternion.Inverse(localRotation) * q;
            return new Vector3(Div(q.x, localScale.x), Div(q.y, localScale.y), Div(q.z, localScale.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(dir, worldUp);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is not null && p.destroyed) p = null;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            go.Wake();
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    public sealed class RectTransform : Transform { }

    /// <summary>Copies objects for Object.Instantiate.</summary>
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static T Clone<T>(T original, Transform parent, (Vector3 pos, Quaternion rot)? pose) where T : Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                if (original is Material mat) return (T)(Object)new Material(mat) { name = mat.name + "(Clone)" };
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, original.GetType(), typeof(Object), new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) Messages.Send(copy, "Awake");
                return (T)copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(src, map);
            root.name = src.name + "(Clone)";
            var pairs = map.Where(kv => kv.Key is Component && kv.Key is not Transform).ToArray();
            foreach (var kv in pairs)
            {
                var type = kv.Key.GetType();
                CopyFields(kv.Key, kv.Value, type, typeof(MonoBehaviour).IsAssignableFrom(type) ? typeof(MonoBehaviour) : typeof(Component), map);
                if (kv.Key is MonoBehaviour b) ((MonoBehaviour)kv.Value).isEnabled = b.isEnabled;
            }
            var rt = root.transform;
            if (pose.HasValue) { rt.localPosition = pose.Value.pos; rt.localRotation = pose.Value.rot; }
            if (parent != null) rt.SetParent(parent, pose.HasValue); // wakes the copy when it is active in hierarchy there
            else root.Wake();
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : null) { layer = src.layer, tag = src.tag };
            g.SetActiveSilently(src.activeSelf);
            map[src] = g; map[src.transform] = g.transform;
            var t = g.transform;
            t.localPosition = src.transform.localPosition; t.localRotation = src.transform.localRotation; t.localScale = src.transform.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = g; g.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
            {
                var cg = CopyTree(child.gameObject, map);
                cg.transform.parentT = t; t.children.Add(cg.transform);
            }
            return g;
        }

        /// <summary>
        /// Every instance field is copied, private or public, serialized or not, whereas Unity's
        /// Instantiate carries over only the fields it serializes and leaves the others at the
        /// values the new component starts with.
        /// </summary>
        static void CopyFields(object from, object to, Type type, Type stop, Dictionary<object, object> map)
        {
            for (var t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    var v = CopyValue(f.GetValue(from), map);
                    if (v != Keep) f.SetValue(to, v);
                }
        }

        /// <summary>Returned for values the engine would not serialize (delegates, library collections other than
        /// List and arrays): the copy keeps what its own constructor made.</summary>
        static readonly object Keep = new object();

        static object Elem(object e, Dictionary<object, object> map) { var c = CopyValue(e, map); return c == Keep ? e : c; }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var type = v.GetType();
            if (type.IsValueType || v is string) return v;
            if (v is Delegate || v is Type) return Keep;
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(type.GetElementType(), arr.Length);
                map[v] = na;
                for (int i = 0; i < arr.Length; i++) na.SetValue(Elem(arr.GetValue(i), map), i);
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)v; var nl = (IList)Activator.CreateInstance(type, list.Count);
                map[v] = nl;
                foreach (var e in list) nl.Add(Elem(e, map));
                return nl;
            }
            if (type.Assembly == typeof(object).Assembly) return Keep;
            if (type.IsSerializable)
            {
                var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                map[v] = copy;
                CopyFields(v, copy, type, typeof(object), map);
                return copy;
            }
            return v;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        /// <summary>
        /// Quit only raises a flag for the host loop in this stub; Unity ends the player.
        /// </summary>
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Live().OfType<T>().ToArray();
    }

    /// <summary>Stand-in only (not an engine type): the host's handle on the frame loop.</summary>
    public static class EngineHost
    {
        public static bool QuitRequested { get; internal set; }

        /// <summary>One frame: advances Time, then Start (once) and Update on every enabled behaviour active in hierarchy.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime; Time.time += deltaTime; Time.unscaledTime += deltaTime; Time.frameCount++;
            MonoBehaviour.all.RemoveAll(b => b.destroyed);
            foreach (var b in MonoBehaviour.all.ToArray())
            {
                if (b.destroyed || !b.awoken || !b.isEnabled || b.go == null || !b.go.activeInHierarchy) continue;
                if (!b.started) { b.started = true; Messages.Send(b, "Start"); if (b.destroyed || !b.isEnabled) continue; }
                Messages.Send(b, "Update");
            }
        }

        /// <summary>Destroys every object as the engine does on quit and clears QuitRequested.</summary>
        public static void Shutdown()
        {
            foreach (var g in Object.Live().OfType<GameObject>().Where(g => g.transform.parent == null).ToArray()) Object.DestroyImmediate(g);
            foreach (var o in Object.Live().ToArray()) Object.DestroyImmediate(o);
            Object.registry.Clear();
            MonoBehaviour.all.Clear();
            QuitRequested = false;
        }
    }
}
