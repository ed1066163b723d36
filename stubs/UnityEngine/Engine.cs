// Host-facing driver of the UnityEngine stand-in (not Unity API): frames, lifecycle, scene loads, prefabs, next-frame work and the log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        class PendingInvoke
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float rate;
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<string, Type[]> prefabScripts = new Dictionary<string, Type[]>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        static double now, fixedNow;
        static bool inFrame, loading, logging;
        static string pendingLevel;

        public static Action<string> LoadScene;
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static bool QuitRequested;
        public static List<string> Log = new List<string>();

        public static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed).ToArray(); } }

        public static void RegisterPrefab(string name, params Type[] scripts)
        {
            prefabScripts[name] = scripts;
            prefabs.Remove(name);
        }

        public static void Frame(float dt)
        {
            if (pendingLevel != null) DoLoad();
            inFrame = true;
            try
            {
                Input.BeginFrame();
                GUI.BeginFrame();
                now += dt;
                Time.time = (float)now;
                // Follows the simulated clock, so it advances by exactly dt each frame, whereas
                // Unity's realtimeSinceStartup is wall-clock time.
                Time.realtimeSinceStartup = (float)now;
                Time.frameCount++;

                Action[] due = nextFrame.ToArray();
                nextFrame.Clear();
                foreach (Action action in due)
                    action();

                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (Runs(mb) && mb.awoken && !mb.started)
                    {
                        mb.started = true;
                        Message(mb, "Start", null, false);
                    }

                Time.deltaTime = Time.fixedDeltaTime;
                // Runs every fixed step that the new time covers, with no cap such as Unity's
                // maximumDeltaTime. Frame(1) with a fixedDeltaTime of 0.02 runs FixedUpdate 50
                // times before Update.
                while (fixedNow + Time.fixedDeltaTime <= now + 1e-6)
                {
                    fixedNow += Time.fixedDeltaTime;
                    Each("FixedUpdate");
                }
                Time.deltaTime = dt;

                Each("Update");
                RunInvokes();
                RunCoroutines();
                Each("LateUpdate");
                // OnGUI is sent once per frame here, whereas Unity calls it several times a frame,
                // for layout and for each GUI event.
                Each("OnGUI");

                foreach (var d in destroys.ToArray())
                    if (d.Value <= now + 1e-6)
                    {
                        destroys.Remove(d);
                        DestroyNow(d.Key);
                    }
                if (pendingLevel != null) DoLoad();
            }
            finally
            {
                inFrame = false;
                Input.EndFrame();
                GUI.EndFrame();
            }
        }

        public static void Broadcast(string message, object arg = null)
        {
            foreach (GameObject go in Objects)
                if (go.activeInHierarchy)
                    foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                        if (FindMethod(mb.GetType(), message, arg != null) != null) Message(mb, message, arg, arg != null);
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            nextFrame.Clear();
            prefabs.Clear();
            pendingLevel = null;
            loading = false;
            now = fixedNow = 0;
            Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0;
            Time.frameCount = 0;
            Input.Clear();
            GUI.Clear();
            Application.loadedLevelName = "";
            Application.logCallback = null;
            QuitRequested = false;
            Log.Clear();
        }

        // ---- log ----

        internal static void Write(string text, string stackTrace, LogType type)
        {
            string line = type == LogType.Log ? text : type + ": " + text;
            Log.Add(line);
            Console.WriteLine(line);
            Application.LogCallback handler = Application.logCallback;
            if (handler == null || logging) return;
            logging = true;
            try { handler(text, stackTrace, type); }
            catch (Exception e) { Console.WriteLine("Exception in log callback: " + e); }
            finally { logging = false; }
        }

        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Console.Error.WriteLine(e.StackTrace);
            Write(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception);
        }

        // ---- objects ----

        internal static void Register(GameObject go) { objects.Add(go); }
        internal static void Register(MonoBehaviour mb) { behaviours.Add(mb); }

        static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

        // Stand-in component kinds (declared in this assembly) are added blank on first lookup; not the
        // scene's camera singleton nor iTween, whose presence means a running tween.
        internal static bool IsStandInKind(Type type)
        {
            return type.Assembly == typeof(Engine).Assembly && type != typeof(Component) && type != typeof(Behaviour)
                && type != typeof(MonoBehaviour) && type != typeof(Transform) && type != typeof(GUIText) && type != typeof(GUITexture)
                && type != typeof(GUIElement) && type != typeof(tk2dCamera) && type != typeof(iTween) && ConcreteKind(type) != null;
        }

        internal static Type ConcreteKind(Type type)
        {
            if (!type.IsAbstract) return type;
            return type.Assembly.GetTypes().Where(t => type.IsAssignableFrom(t) && !t.IsAbstract).OrderBy(t => t.Name.Length).FirstOrDefault();
        }

        // Awake for every script not yet awoken on the active objects of this hierarchy (deferred while a scene loads).
        internal static void AwakeTree(GameObject go)
        {
            if (loading || !go.inScene || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed && go.activeInHierarchy)
                {
                    mb.awoken = true;
                    // Only Awake is sent here, whereas Unity also sends OnEnable right after Awake
                    // to an enabled script.
                    Message(mb, "Awake", null, false);
                }
            foreach (Transform child in go.transform.children.ToArray())
                AwakeTree(child.gameObject);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!Object.IsNull(obj)) destroys.Add(new KeyValuePair<Object, double>(obj, now + t));
        }

        static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Message(mb, "OnDestroy", null, false);
                foreach (Transform child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.components) Forget(c);
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                objects.Remove(go);
                go.destroyed = true;
            }
            else if (obj is Transform)
                Write("Destroying the transform component is not allowed.", "", LogType.Error);
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb && mb.awoken) Message(mb, "OnDestroy", null, false);
                Forget(comp);
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                StopCoroutines(mb);
                CancelInvoke(mb, null);
            }
        }

        // ---- scene loads ----

        internal static void RequestLoad(string name)
        {
            pendingLevel = name;
        }

        static void DoLoad()
        {
            for (int guard = 0; pendingLevel != null && guard < 10; guard++)
            {
                string name = pendingLevel;
                pendingLevel = null;
                foreach (GameObject go in objects.ToArray())
                    if (go.transform.parentTransform == null && !go.keepOnLoad) DestroyNow(go);
                destroys.RemoveAll(d => Object.IsNull(d.Key));
                Application.loadedLevelName = name;
                loading = true;
                try { LoadScene?.Invoke(name); }
                catch (Exception e) { LogException(e); }
                finally { loading = false; }
                // After a load only Awake reaches the new objects here, whereas Unity also sends
                // OnLevelWasLoaded to scripts once the level has loaded.
                foreach (GameObject go in objects.ToArray())
                    if (go.transform.parentTransform == null) AwakeTree(go);
                if (!inFrame) break;
            }
        }

        // ---- prefabs and Instantiate ----

        internal static GameObject Prefab(string name)
        {
            GameObject go;
            if (prefabs.TryGetValue(name, out go) && !go.destroyed) return go;
            go = new GameObject(name, false);
            Type[] scripts;
            if (prefabScripts.TryGetValue(name, out scripts))
                foreach (Type t in scripts) go.AddComponent(t);
            return prefabs[name] = go;
        }

        internal static Object Instantiate(Object original)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.ShallowCopy();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, null, map);
            clone.name = source.name + "(Clone)";
            clone.transform.localPosition = source.transform.position;
            clone.transform.localRotation = source.transform.rotation;
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            AwakeTree(clone);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, true) { activeSelf = source.activeSelf };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            if (parent != null)
            {
                go.transform.parentTransform = parent;
                parent.children.Add(go.transform);
            }
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                if (copy is MonoBehaviour mb) Register(mb);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        // Stand-in kinds: every field but readonly ones and delegates; project scripts: the public fields Unity serializes.
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    bool standIn = t.Assembly == typeof(Engine).Assembly;
                    // Project scripts keep only their public fields here, whereas Unity's
                    // Instantiate also copies private fields marked SerializeField.
                    if (!standIn && !(f.IsPublic && Serialized(f.FieldType))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
        }

        static bool Serialized(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.Namespace == "UnityEngine" && t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType;
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType && !(v is IList)) return v;
            if (v is Object o) { object m; return map.TryGetValue(o, out m) ? m : o; }
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) list.Add(CopyValue(item, map));
                return list;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t.Assembly != typeof(object).Assembly)
            {
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(copy, CopyValue(f.GetValue(v), map));
                return copy;
            }
            return v;
        }

        // ---- messages ----

        static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg);
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1).ToArray();
                // With no argument given, a method taking one parameter is still chosen if it is
                // the only match, and it gets null or the type's default. Unity reports an error
                // for that case instead of calling the method.
                found = candidates.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? candidates.FirstOrDefault();
            }
            return methods[key] = found;
        }

        // Calls the script's method by name, logging what it throws; a returned IEnumerator runs as a coroutine.
        static object Message(MonoBehaviour mb, string name, object arg, bool withArg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, withArg);
            if (m == null) return null;
            object result = Call(mb, m, arg);
            if (result is IEnumerator e) return StartCoroutine(mb, e);
            return result;
        }

        static object Call(MonoBehaviour mb, MethodInfo m, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? new object[0]
                : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try { return m.Invoke(mb, args); }
            catch (Exception e) { LogException(e); }
            return null;
        }

        internal static object CallByName(MonoBehaviour mb, string name, object arg, bool withArg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, withArg);
            if (m == null)
            {
                Write("Trying to call method " + mb.GetType().Name + "." + name + " couldn't be called.", "", LogType.Error);
                return null;
            }
            return Call(mb, m, arg);
        }

        internal static void SendMessage(GameObject go, string name, object arg, bool withArg, SendMessageOptions options)
        {
            bool received = false;
            if (go.activeInHierarchy)
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                    if (!mb.destroyed && FindMethod(mb.GetType(), name, withArg) != null)
                    {
                        received = true;
                        Message(mb, name, arg, withArg);
                    }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Write("SendMessage " + name + " has no receiver!", "", LogType.Error);
        }

        // Host-facing: whether one of the object's scripts has a method that SendMessage(message) would call.
        public static bool Receives(GameObject go, string message)
        {
            return go.GetComponents<MonoBehaviour>().Any(mb => FindMethod(mb.GetType(), message, false) != null);
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && Runs(mb)) Message(mb, message, null, false);
        }

        // Work queued now runs at the start of the next frame.
        internal static void NextFrame(Action action)
        {
            nextFrame.Add(action);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
        {
            invokes.Add(new PendingInvoke { owner = mb, method = method, due = now + time, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            invokes.RemoveAll(i => i.owner == (object)mb && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (PendingInvoke i in invokes.OrderBy(i => i.due).ToArray())
            {
                if (!invokes.Contains(i) || i.due > now + 1e-6) continue;
                if (i.rate > 0) i.due += i.rate;
                else invokes.Remove(i);
                if (!i.owner.destroyed) CallByName(i.owner, i.method, null, false);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return null;
            if (mb.destroyed || !mb.gameObject.activeInHierarchy)
            {
                Write("Coroutine couldn't be started because the game object '" + mb.gameObject.name + "' is inactive!", "", LogType.Error);
                return null;
            }
            var co = new Coroutine { owner = mb, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        // Runs the routine to its next yield and notes when it may go on.
        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (co.done) return;
            if (!more)
            {
                co.done = true;
                foreach (Coroutine w in co.waiters.ToArray())
                    if (!w.done && w.waitFor == co) Step(w);
                return;
            }
            object y = co.routine.Current;
            if (y is IEnumerator nested) y = StartCoroutine(co.owner, nested);
            co.waitFor = y;
            // Any yield other than WaitForSeconds, a coroutine, a nested IEnumerator or WWW just
            // waits one frame here, including WaitForEndOfFrame and WaitForFixedUpdate. Unity
            // resumes those at the end of the same frame and after the next FixedUpdate.
            co.resumeFrame = Time.frameCount + 1;
            co.resumeTime = y is WaitForSeconds w2 ? (float)(now + w2.seconds) : 0f;
            if (y is Coroutine inner && !inner.done) inner.waiters.Add(co);
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.waitFor is Coroutine inner && !inner.done) continue;
                if (Time.frameCount < co.resumeFrame || co.resumeTime > now + 1e-5) continue;
                if (co.waitFor is WWW www) www.Wait();
                Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == (object)mb) co.done = true;
        }

        internal static void StopInactiveCoroutines()
        {
            foreach (Coroutine co in coroutines)
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
        }
    }
}
