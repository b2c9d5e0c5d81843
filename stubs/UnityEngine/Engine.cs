// Stand-in for the Unity engine: the player loop. Time is virtual; the host or a test calls
// Frame/Run to advance it. Scenes and assets are built by builders that the host registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float DefaultDelta = 1f / 30f;

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Component> all = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<Object>> assetFactories = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static bool building;
        static string pendingScene;
        static AsyncOperation pendingOp;

        internal static bool BuildingAsset;
        public static string ActiveScene { get; private set; }

        /// <summary>Empties the scene, the timers and the input state; registrations stay.</summary>
        public static void Reset()
        {
            foreach (var go in roots.ToList()) DestroyGameObject(go);
            roots.Clear(); all.Clear(); coroutines.Clear(); toDestroy.Clear();
            assets.Clear();
            pendingScene = null; pendingOp = null; ActiveScene = null;
            Time.time = 0; Time.deltaTime = 0; Time.frameCount = 0;
            Input.Reset();
            EventSystems.EventSystem.current = new EventSystems.EventSystem();
            Application.ResetLog();
            GL.Drawn.Clear();
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>An asset that Resources.Load or AssetBundle.LoadAsset returns under this name.</summary>
        public static void RegisterAsset(string name, Func<Object> factory) { assetFactories[name] = factory; assets.Remove(name); }

        internal static Object Asset(string name)
        {
            if (assets.TryGetValue(name, out var a)) return a;
            if (!assetFactories.TryGetValue(name, out var f)) return null;
            BuildingAsset = true;
            try { a = f(); } finally { BuildingAsset = false; }
            return assets[name] = a;
        }

        /// <summary>Destroys the objects not kept on load and builds the named scene.</summary>
        public static void LoadScene(string name)
        {
            foreach (var go in roots.Where(r => !r.keepOnLoad).ToList()) DestroyGameObject(go);
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            ActiveScene = name;
            building = true;
            try { build(); } finally { building = false; }
            foreach (var c in all.ToList()) if (!c.destroyed && c.gameObject.activeInHierarchy) Awaken(c);
        }

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            pendingScene = name;
            return pendingOp = new AsyncOperation();
        }

        public static void Run(float seconds, float delta = DefaultDelta)
        {
            float end = Time.time + seconds - delta / 2;
            do Frame(delta); while (Time.time < end);
        }

        public static void Frame(float delta = DefaultDelta)
        {
            Time.deltaTime = delta;
            Time.time += delta;
            Time.frameCount++;
            foreach (var mb in Behaviours())
                if (!mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
                }
            // Each frame here sends only Start, Update and OnPostRender; Unity also runs
            // FixedUpdate and LateUpdate in its player loop.
            foreach (var mb in Behaviours()) if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Call(mb, "Update");
            RunCoroutines(false);
            foreach (var cam in all.OfType<Camera>().ToList())
                if (!cam.destroyed && cam.isActiveAndEnabled)
                    foreach (var mb in cam.gameObject.GetComponents<MonoBehaviour>())
                        if (mb.enabled) Call(mb, "OnPostRender");
            RunCoroutines(true);
            foreach (var d in toDestroy.ToList())
                if (d.Value <= Time.time) { toDestroy.Remove(d); Object.DestroyImmediate(d.Key); }
            if (pendingScene != null)
            {
                string name = pendingScene;
                var op = pendingOp;
                pendingScene = null;
                LoadScene(name);
                op.progress = 1; op.isDone = true;
            }
            Input.EndFrame();
        }

        static List<MonoBehaviour> Behaviours() => all.OfType<MonoBehaviour>().ToList();

        /// <summary>An object by its path from a scene root ("Canvas/Panel/Button"), inactive ones included.</summary>
        public static GameObject FindPath(string path)
        {
            string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
            foreach (var r in roots.ToList())
            {
                if (r.name != parts[0]) continue;
                if (parts.Length == 1) return r;
                Transform t = r.transform.Find(parts[1]);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        // ---- hierarchy ----
        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => roots.Remove(go);
        internal static List<Transform> RootTransforms(GameObject go) => roots.Select(r => r.transform).ToList();
        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (var r in roots.ToList())
                foreach (var t in Walk(r.transform)) yield return t.gameObject;
        }
        static IEnumerable<Transform> Walk(Transform t)
        {
            yield return t;
            foreach (var c in t.children.ToList())
                foreach (var d in Walk(c)) yield return d;
        }

        // ---- lifecycle ----
        internal static void Register(Component c) => all.Add(c);

        internal static void Added(Component c)
        {
            if (c.gameObject.activeInHierarchy) Awaken(c);
        }

        internal static void Awaken(Component c)
        {
            if (building || c.destroyed) return;
            if (c.awoken) return;
            c.awoken = true;
            Call(c, "Awake");
        }

        /// <summary>
        /// Activation here only sends Awake, and deactivation only stops coroutines; Unity also
        /// sends OnEnable and OnDisable to the behaviours that change state.
        /// </summary>
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            var list = Walk(go.transform).SelectMany(t => t.gameObject.components.ToList()).ToList();
            foreach (var c in list)
            {
                if (nowActive) { if (c.gameObject.activeInHierarchy) Awaken(c); }
                else if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
            }
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform.children.ToList()) DestroyGameObject(child.gameObject);
            foreach (var c in go.components.ToList()) DestroyComponent(c);
            if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
            roots.Remove(go);
            go.destroyed = true;
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
            if (c.awoken) Call(c, "OnDestroy");
            c.destroyed = true;
            all.Remove(c);
            if (!(c is Transform)) c.gameObject.components.Remove(c);
        }

        internal static void ScheduleDestroy(Object obj, float delay) =>
            toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));

        /// <summary>Calls a message method (public or not, declared on the type or a base); exceptions are logged.</summary>
        internal static object Call(object target, string name)
        {
            var type = target.GetType();
            string key = type.AssemblyQualifiedName + "." + name;
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done) continue;
                bool ready;
                switch (co.wait)
                {
                    case Coroutine.Wait.EndOfFrame: ready = endOfFrame; break;
                    case Coroutine.Wait.Seconds: ready = Time.frameCount > co.frame && Time.time >= co.resumeAt - 1e-4f; break;
                    case Coroutine.Wait.Until: ready = Time.frameCount > co.frame && co.until(); break;
                    default: ready = Time.frameCount > co.frame; break;
                }
                if (ready && endOfFrame == (co.wait == Coroutine.Wait.EndOfFrame)) Step(co);
            }
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                co.frame = Time.frameCount;
                co.wait = Coroutine.Wait.NextFrame;
                switch (top.Current)
                {
                    case WaitForSeconds w: co.wait = Coroutine.Wait.Seconds; co.resumeAt = Time.time + w.seconds; break;
                    case WaitForEndOfFrame _: co.wait = Coroutine.Wait.EndOfFrame; break;
                    case Coroutine c: co.wait = Coroutine.Wait.Until; co.until = () => c.done; break;
                    case AsyncOperation a: co.wait = Coroutine.Wait.Until; co.until = () => a.isDone; break;
                    case CustomYieldInstruction ci: co.wait = Coroutine.Wait.Until; co.until = () => !ci.keepWaiting; break;
                    case IEnumerator nested: co.stack.Push(nested); continue;
                }
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Until }
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly IEnumerator Routine;
        internal Wait wait;
        internal int frame;
        internal float resumeAt;
        internal Func<bool> until;
        internal bool done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; Routine = routine; stack.Push(routine); }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Yielding this matches no case in Step, so the coroutine falls to the next-frame wait; Unity
    /// resumes it after the next fixed-update step instead.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.Asset(path);
        public static T Load<T>(string path) where T : Object => Engine.Asset(path) as T;
        /// <summary>
        /// Nothing is unloaded here, and the operation is already done when it is returned; Unity's
        /// call frees unreferenced assets and finishes asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1 };
    }

    /// <summary>A bundle file on disk; its assets are the ones the host registered by name.</summary>
    public class AssetBundle : Object
    {
        internal AssetBundle(string file) { name = System.IO.Path.GetFileName(file); }
        public Object LoadAsset(string name) => Engine.Asset(name);
        /// <summary>
        /// Unloading does nothing in this stub, so the bundle stays usable and its loaded assets
        /// are kept; Unity frees the bundle, and with true also destroys the assets loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadSceneAsync(sceneName);
    }
}
