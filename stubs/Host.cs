// Stand-in for the Unity engine (not Unity's code): the host's side. It keeps the scene's objects,
// loads scenes from registered builders, runs the component lifecycle and steps frames:
// Start for new components, the physics step, Update, coroutines and Invokes, end-of-frame destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new();
        static readonly List<Object> destroys = new();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new();
        static bool loading;
        internal static string pendingScene;
        static int frame;

        /// <summary>Builds the named scene now, in place of the current one, and wakes it.</summary>
        public static void Load(string sceneName)
        {
            foreach (var g in objects.ToList()) MarkDestroyed(g);
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            Physics2D.contacts.Clear();
            SceneManager.active = new Scene { name = sceneName };
            loading = true;
            try { SceneManager.builders[sceneName](); }
            finally { loading = false; }
            foreach (var g in objects.ToList()) Awaken(g);
        }

        /// <summary>Runs one frame of Time.deltaTime.</summary>
        public static void Step()
        {
            while (Behaviours().FirstOrDefault(b => !b.started) is { } b)
            {
                b.started = true;
                Call(b, "Start");
            }
            // Physics runs once per frame, before Update, over one Time.deltaTime. Unity steps
            // physics at its own fixed rate and calls FixedUpdate there. This host never sends
            // FixedUpdate or LateUpdate.
            Physics2D.Step();
            foreach (var b in Behaviours().ToList())
                if (b.started && b.enabled && b.gameObject.activeInHierarchy) Call(b, "Update");

            foreach (var c in coroutines.ToList())
                if (!c.done && frame >= c.resumeFrame && Time.time >= c.resumeAt) Advance(c);
            coroutines.RemoveAll(c => c.done);
            foreach (var i in invokes.Where(i => Time.time >= i.at).ToList())
            {
                invokes.Remove(i);
                if (i.owner) Call(i.owner, i.method);
            }

            // Neither OnDisable nor OnDestroy is sent to anything destroyed here or at a scene
            // load, unlike Unity, which calls them on the destroyed scripts.
            foreach (var o in destroys.ToList())
            {
                if (o is GameObject g)
                {
                    g.ownTransform.parent?.children.Remove(g.ownTransform);
                    MarkDestroyed(g);
                }
                else if (o is Component c)
                {
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
            }
            destroys.Clear();
            Input.EndFrame();
            frame++;
            // Time moves by the fixed Time.deltaTime each frame, so game time does not follow the
            // wall clock as it does in Unity.
            Time.time = (float)(frame * (double)Time.deltaTime);
            if (pendingScene != null)
            {
                var scene = pendingScene;
                pendingScene = null;
                Load(scene);
            }
        }

        /// <summary>Runs the game for the given seconds of game time.</summary>
        public static void Run(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds / Time.deltaTime); i > 0; i--) Step();
        }

        internal static IEnumerable<T> Live<T>() =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>();

        static IEnumerable<MonoBehaviour> Behaviours() =>
            Live<MonoBehaviour>().Where(b => b.enabled && b.awoken);

        internal static IEnumerable<GameObject> Hierarchy(GameObject g) =>
            g.ownTransform.children.SelectMany(t => Hierarchy(t.gameObject)).Prepend(g);

        static void MarkDestroyed(GameObject g)
        {
            foreach (var o in Hierarchy(g).ToList())
            {
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
                objects.Remove(o);
            }
            StopCoroutines(g);
        }

        internal static void Destroy(Object obj)
        {
            if (obj is GameObject g) g.pendingDestroy = true;
            destroys.Add(obj);
        }

        internal static void StopCoroutines(GameObject g)
        {
            var owners = Hierarchy(g).SelectMany(o => o.components).ToHashSet();
            foreach (var c in coroutines.Where(c => owners.Contains(c.owner))) c.done = true;
        }

        /// <summary>Awake for the components that have not had it, once their object is active.</summary>
        internal static void Awaken(GameObject g)
        {
            if (loading || !g.activeInHierarchy) return;
            foreach (var c in Hierarchy(g).Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToList())
            {
                if (c.awoken) continue;
                c.awoken = true;
                // Only Awake is sent here. Unity follows it with OnEnable on each enabled script,
                // but this host never sends OnEnable.
                if (c is MonoBehaviour) Call(c, "Awake");
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!go.components.Any(r.type.IsInstanceOfType)) AddComponent(go, r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            InitSerialized(c);
            go.components.Add(c);
            Awaken(go);
            return c;
        }

        // Unity's serializer leaves serialized lists and arrays empty, not null.
        internal static void InitSerialized(object o)
        {
            foreach (var f in Fields(o.GetType()).Where(Serialized))
                if (f.GetValue(o) == null && (f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                    f.SetValue(o, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
        }

        static bool Serialized(FieldInfo f) => !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        // The fields a type declares below the engine's base classes.
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    yield return f;
        }

        /// <summary>
        /// Copies the object with its children and components; serialized fields (all fields of the
        /// engine's own components) are copied, and references into the copied hierarchy point at
        /// the copies.
        /// </summary>
        internal static GameObject Instantiate(GameObject original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            var clone = Copy(original, map);
            clone.name = original.name + "(Clone)";
            foreach (var (src, dst) in map.Where(p => p.Key is Component and not Transform).Select(p => ((Component)p.Key, (Component)p.Value)))
            {
                foreach (var f in Fields(src.GetType()))
                    if (Serialized(f) || f.DeclaringType.Assembly == typeof(Object).Assembly)
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
                if (src is Behaviour b) ((Behaviour)dst).enabled = b.enabled;
            }
            if (parent != null) clone.transform.SetParent(parent, false);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            Awaken(clone);
            return clone;
        }

        static GameObject Copy(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name) { tag = src.tag, layer = src.layer, activeSelf = src.activeSelf };
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localScale = src.transform.localScale;
            dst.transform.rotation = src.transform.rotation;
            foreach (var c in src.components.Skip(1))
            {
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                d.gameObject = dst;
                dst.components.Add(d);
                map[c] = d;
            }
            foreach (var child in src.transform.children)
                Copy(child.gameObject, map).transform.SetParent(dst.transform, false);
            return dst;
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: case string: return v;
                case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList l:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) list.Add(CopyValue(x, map));
                    return list;
                case IDictionary d:
                    var dict = (IDictionary)Activator.CreateInstance(v.GetType());
                    foreach (DictionaryEntry e in d) dict[e.Key] = CopyValue(e.Value, map);
                    return dict;
            }
            var type = v.GetType();
            if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute), false)) return v;
            var obj = RuntimeHelpers.GetUninitializedObject(type);
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                f.SetValue(obj, CopyValue(f.GetValue(v), map));
            return obj;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, name = name };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.done = true;
                return;
            }
            c.resumeFrame = frame + 1;
            // Anything yielded other than WaitForSeconds waits just one frame here, including
            // another Coroutine. In Unity, yielding a Coroutine waits until that coroutine has
            // finished.
            c.resumeAt = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        /// <summary>
        /// Calls a script's message or method by name, the most derived class's first; an exception
        /// is printed and the frame goes on, as in Unity.
        /// </summary>
        internal static object Call(object target, string method, params object[] args)
        {
            var key = (target.GetType(), method, args.Length);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = target.GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
                methods[key] = m;
            }
            try
            {
                return m?.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }
}
