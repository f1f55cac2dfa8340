// A plain stand-in for the game engine's runtime: the frame loop, lifecycle messages, coroutines, destruction,
// copying (Instantiate) and scene loading. EngineHost is the stand-in's own class, through which a console host
// or a test plays the engine's part: it registers scenes, steps frames, presses keys and moves the mouse.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        static bool building;
        static int pendingScene = -1;
        static int activeScene = -1;
        internal static float levelLoadTime;

        public static event Action<string> Printed;
        public static bool HasQuit { get; private set; }
        public static string ActiveSceneName { get { return activeScene < 0 ? "" : scenes[activeScene].Key; } }
        internal static int ActiveSceneIndex { get { return activeScene; } }

        public static void RegisterScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }

        public static void Reset()
        {
            foreach (GameObject go in all.Where(g => g.transform.parent is null).ToList()) DestroyNow(go);
            all.Clear();
            routines.Clear();
            pendingDestroy.Clear();
            Input.Clear();
            Time.time = Time.deltaTime = levelLoadTime = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
            HasQuit = false;
            pendingScene = -1;
        }

        public static void Start(string sceneNameOrNull) { LoadNow(sceneNameOrNull == null ? 0 : IndexOf(sceneNameOrNull)); }

        public static void Step(float deltaTime = 1 / 60f)
        {
            Time.frameCount++;
            // Each frame's deltaTime is the given step times timeScale with no upper limit, unlike
            // Unity, which caps it at Time.maximumDeltaTime; a long RunUntil pause can therefore
            // give one very large step.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.NextFrame();

            List<MonoBehaviour> live = Live();
            foreach (MonoBehaviour m in live)
                if (!m.started && Running(m))
                {
                    m.started = true;
                    if (Call(m, "Start") is IEnumerator routine) StartRoutine(m, routine);
                }
            foreach (MonoBehaviour m in live) if (m.started && Running(m)) Call(m, "Update");
            RunRoutines(false);
            foreach (MonoBehaviour m in live) if (m.started && Running(m)) Call(m, "LateUpdate");
            // OnGUI runs exactly once per frame in this stub, unlike Unity, which can call it
            // several times per frame, once for each GUI event such as layout and repaint.
            foreach (MonoBehaviour m in live) if (m.started && Running(m)) Call(m, "OnGUI");

            RunRoutines(true);
            while (pendingDestroy.Count > 0)
            {
                List<Object> list = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            if (pendingScene >= 0) LoadNow(pendingScene);
        }

        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10)
        {
            Stopwatch watch = Stopwatch.StartNew();
            double last = 0;
            while (watch.Elapsed.TotalSeconds < timeoutSeconds)
            {
                System.Threading.Thread.Sleep(10);
                double now = watch.Elapsed.TotalSeconds;
                Step((float)(now - last));
                last = now;
                if (condition()) return true;
            }
            return false;
        }

        public static void Press(KeyCode key) { Input.pressed.Add(key); }
        public static void Hold(KeyCode key) { Input.holding.Add(key); }
        public static void Release(KeyCode key) { Input.releasing.Add(key); }
        public static Vector3 MousePosition { set { Input.mousePosition = value; } }
        public static void Scroll(float y) { Input.scroll = new Vector2(0, y); }

        public static void RequestQuit()
        {
            bool quit = true;
            if (Application.quitHandlers != null)
                foreach (Func<bool> handler in Application.quitHandlers.GetInvocationList())
                    if (!handler()) quit = false;
            if (quit) HasQuit = true;
        }

        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            go.isAsset = true;
            return go;
        }

        public static IEnumerable<GameObject> SceneObjects
        {
            get { return all.Where(g => !g.isAsset && !g.destroyed && g.transform.parent is null).SelectMany(Tree).ToList(); }
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            return new[] { go }.Concat(go.transform.children.SelectMany(t => Tree(t.gameObject)));
        }

        // ---- used by the other engine types ----

        internal static void Print(string line)
        {
            Console.Out.WriteLine(line);
            Printed?.Invoke(line);
        }

        internal static void Register(GameObject go) { all.Add(go); }

        internal static void MarkAsset(GameObject go, bool asset)
        {
            foreach (GameObject g in Tree(go)) g.isAsset = asset;
        }

        internal static int IndexOf(string sceneName)
        {
            int index = scenes.FindIndex(s => s.Key == sceneName);
            if (index < 0) throw new ArgumentException("Scene '" + sceneName + "' is not registered");
            return index;
        }

        internal static void LoadLater(int index)
        {
            if (index < 0 || index >= scenes.Count) throw new ArgumentException("No scene at build index " + index);
            pendingScene = index;
        }

        static void LoadNow(int index)
        {
            pendingScene = -1;
            foreach (GameObject go in all.Where(g => g.transform.parent is null && !g.isAsset && !g.kept).ToList()) DestroyNow(go);
            activeScene = index;
            levelLoadTime = Time.time;
            building = true;
            try { scenes[index].Value(); }
            finally { building = false; }
            foreach (GameObject go in SceneObjects) foreach (Component c in go.components.ToList()) Sync(c);
        }

        internal static void Keep(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!(go is null)) go.transform.root.gameObject.kept = true;
        }

        internal static Object Find(Type type)
        {
            return SceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components)
                .FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        static List<MonoBehaviour> Live() { return SceneObjects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList(); }

        static bool Running(MonoBehaviour m)
        {
            return !m.destroyed && m.onEnabled && m.enabled && !m.owner.isAsset && m.owner.activeInHierarchy;
        }

        // Brings a component's Awake/OnEnable/OnDisable up to date with its object's state.
        internal static void Sync(Component c)
        {
            var m = c as MonoBehaviour;
            if (building || m is null || m.destroyed || m.owner.isAsset || m.owner.destroyed) return;
            bool active = m.owner.activeInHierarchy;
            if (active && !m.awoken)
            {
                m.awoken = true;
                Call(m, "Awake");
                if (m.destroyed) return;
            }
            bool enable = m.enabled && m.owner.activeInHierarchy;
            if (enable && !m.onEnabled)
            {
                m.onEnabled = true;
                Call(m, "OnEnable");
            }
            else if (!enable && m.onEnabled)
            {
                m.onEnabled = false;
                Call(m, "OnDisable");
            }
            if (!m.owner.activeInHierarchy) StopRoutines(m);
        }

        internal static void SyncTree(GameObject go)
        {
            foreach (Component c in go.components.ToList()) Sync(c);
            foreach (Transform child in go.transform.children.ToList()) SyncTree(child.gameObject);
        }

        // Calls a parameterless method of any visibility by name; returns its result.
        internal static object Call(Component c, string methodName)
        {
            var key = new KeyValuePair<Type, string>(c.GetType(), methodName);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = c.GetType(); method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = method;
            }
            if (method == null) return null;
            try { return method.Invoke(c, null); }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            routines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopRoutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in routines) if (c.owner == (object)owner) c.done = true;
        }

        static void Advance(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                c.done = true;
                return;
            }
            object wait = c.routine.Current;
            if (wait is WaitForSeconds seconds) c.resumeAt = Time.time + seconds.seconds;
            if (wait is IEnumerator inner) wait = StartRoutine(c.owner, inner);
            c.waitingFor = wait;
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object wait = c.waitingFor;
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || c.lastFrame == Time.frameCount) return false;
            if (wait is WaitForSeconds) return Time.time >= c.resumeAt;
            if (wait is Coroutine other) return other.done;
            if (wait is WWW www) return www.isDone;
            return true;
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Coroutine c in routines.ToList())
            {
                if (!c.done && (c.owner.destroyed || !c.owner.owner.activeInHierarchy)) c.done = true;
                if (!c.done && Ready(c, endOfFrame)) Advance(c);
            }
            routines.RemoveAll(c => c.done);
        }

        // ---- destruction ----

        internal static void DestroyLater(Object obj)
        {
            // Objects given to Destroy are only marked here and are destroyed at the end of Step,
            // after OnGUI and the end-of-frame coroutines, unlike Unity, which destroys them after
            // the current Update loop and before rendering.
            if (obj is null || obj.destroyed || obj.destroyPending) return;
            obj.destroyPending = true;
            pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) TearDown(c);
                if (!(go.transform.parent is null)) go.transform.parent.children.Remove(go.transform);
                all.Remove(go);
                go.destroyed = true;
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                TearDown(c);
                c.owner.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void TearDown(Component c)
        {
            if (c is MonoBehaviour m)
            {
                if (m.onEnabled)
                {
                    m.onEnabled = false;
                    Call(m, "OnDisable");
                }
                if (m.awoken) Call(m, "OnDestroy");
                StopRoutines(m);
            }
            c.destroyed = true;
        }

        // ---- copying ----

        internal static Object Copy(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Anything that is neither a GameObject nor a Component, such as a Material, comes
            // back as the same object in this stub, unlike Unity's Instantiate, which returns a
            // new copy.
            if (source is null) return original;
            var memo = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> tree = Tree(source).ToList();
            foreach (GameObject go in tree)
            {
                memo[go] = RuntimeHelpers.GetUninitializedObject(typeof(GameObject));
                foreach (Component c in go.components) memo[c] = RuntimeHelpers.GetUninitializedObject(c.GetType());
            }
            foreach (KeyValuePair<object, object> pair in memo.ToList()) CopyFields(pair.Key, pair.Value, memo);
            foreach (GameObject go in tree)
            {
                var copy = (GameObject)memo[go];
                foreach (Component c in copy.components) c.owner = copy;
                if (go != source) copy.transform.parentTransform = (Transform)memo[go.transform.parent];
                all.Add(copy);
            }
            var root = (GameObject)memo[source];
            root.name = source.name + "(Clone)";
            if (!(parent is null))
            {
                root.transform.parentTransform = parent;
                parent.children.Add(root.transform);
                if (parent.gameObject.isAsset) MarkAsset(root, true);
            }
            SyncTree(root);
            return (Object)memo[original];
        }

        /// <summary>
        /// Every instance field is copied, private and non-serialized ones and dictionaries
        /// included, and constructors and field initializers never run on the copies; Unity's
        /// Instantiate copies only serialized fields.
        /// </summary>
        static void CopyFields(object from, object to, Dictionary<object, object> memo)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NoCopyAttribute), false))
                        f.SetValue(to, CopyValue(f.GetValue(from), memo));
        }

        static object CopyValue(object value, Dictionary<object, object> memo)
        {
            if (value == null) return null;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate || value is MemberInfo || value is Pointer) return value;
            if (memo.TryGetValue(value, out object copy)) return copy;
            string ns = t.Namespace ?? "";
            if (value is Object || ns.StartsWith("System.Threading") || ns.StartsWith("System.Net") || ns.StartsWith("System.IO")) return value;
            if (t.IsValueType)
            {
                copy = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(value, copy, memo);
                return copy;
            }
            if (value is Array array)
            {
                var arrayCopy = (Array)array.Clone();
                memo[value] = arrayCopy;
                if (array.Rank == 1 && !t.GetElementType().IsPrimitive)
                    for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(CopyValue(array.GetValue(i), memo), i);
                return arrayCopy;
            }
            if (value is IDictionary dictionary && t.GetConstructor(Type.EmptyTypes) != null)
            {
                // Rebuilt rather than copied field by field: copied keys hash differently.
                var dictionaryCopy = (IDictionary)Activator.CreateInstance(t);
                memo[value] = dictionaryCopy;
                foreach (DictionaryEntry entry in dictionary) dictionaryCopy.Add(CopyValue(entry.Key, memo), CopyValue(entry.Value, memo));
                return dictionaryCopy;
            }
            copy = RuntimeHelpers.GetUninitializedObject(t);
            memo[value] = copy;
            CopyFields(value, copy, memo);
            return copy;
        }
    }
}
