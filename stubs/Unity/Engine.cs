// Stand-in for the Unity player loop (UnityEngine): life-cycle messages by name, coroutines, the frame
// loop with Time, Destroy at the end of the frame, Instantiate with serialized fields copied, and the
// frame hooks that other stand-ins (Photon, DOTween) run on. The host (example/ or a test) drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives a single-threaded frame loop by hand. Each Step advances Time, sends Start to scripts
    /// that are woken and now active and enabled, then sends FixedUpdate and Update by reflection
    /// and runs the frame hooks. It then resumes coroutines in two passes, ordinary waits first and
    /// end-of-frame waits second, and finally carries out queued destroys and asks SceneManager for
    /// a pending load. Activation, enabling, destroying and cloning keep the awoken, started and
    /// enabled flags in step with the Awake, OnEnable, OnDisable and OnDestroy messages.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Runs once a frame after Update (Photon callbacks, tweens).</summary>
        public static event Action FrameHooks;

        /// <summary>Exceptions thrown by scripts, logged and kept as Unity's console would show them.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>The root objects of the loaded scene and those kept across loads.</summary>
        public static IReadOnlyList<GameObject> Roots => roots;

        /// <summary>Folder holding Scenes/ and Resources/.</summary>
        public static string AssetsPath { get; set; } = "Assets";

        /// <summary>Advances one frame of dt seconds.</summary>
        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.deltaTime = dt;
            Time.time += dt;
            foreach (MonoBehaviour mb in pendingStart.ToList())
            {
                if (mb.destroyed || mb.started)
                {
                    pendingStart.Remove(mb);
                }
                else if (mb.isActiveAndEnabled)
                {
                    pendingStart.Remove(mb);
                    mb.started = true;
                    if (Send(mb, "Start") is IEnumerator routine)
                    {
                        StartCoroutine(mb, routine, null);
                    }
                }
            }
            var live = AllSceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour mb in live.Where(m => m.started && m.isActiveAndEnabled).ToList())
            {
                // FixedUpdate runs exactly once per Step with the frame's dt, while Unity runs it
                // on a fixed timestep, zero or several times a frame.
                Send(mb, "FixedUpdate");
            }
            foreach (MonoBehaviour mb in live.Where(m => m.started && m.isActiveAndEnabled).ToList())
            {
                Send(mb, "Update");
            }
            // No LateUpdate is sent here, while Unity calls it after Update in every frame.
            Guard(() => FrameHooks?.Invoke());
            RunCoroutines(false);
            RunCoroutines(true);
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
            SceneManagement.SceneManager.LoadPending();
        }

        public static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e;
                Exceptions.Add(inner);
                Debug.LogException(inner);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = method;
            }
            return method;
        }

        /// <summary>Calls a life-cycle message by name, whatever its access, as Unity does.</summary>
        public static object Send(MonoBehaviour mb, string message)
        {
            MethodInfo method = FindMethod(mb.GetType(), message);
            object result = null;
            if (method != null)
            {
                Guard(() => result = method.Invoke(mb, null));
            }
            return result;
        }

        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject root in roots.ToList())
            {
                AddTree(root, list);
            }
            return list;
        }

        static void AddTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.children.ToList())
            {
                AddTree(child.gameObject, list);
            }
        }

        internal static IEnumerable<Component> FindObjectsOfType(Type type)
        {
            return AllSceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToList();
        }

        internal static void Wake(Component c)
        {
            if (c is MonoBehaviour mb && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                pendingStart.Add(mb);
                if (mb.enabled && mb.gameObject.activeInHierarchy && !mb.enableCalled && !mb.destroyed)
                {
                    mb.enableCalled = true;
                    Send(mb, "OnEnable");
                }
            }
        }

        internal static void Activated(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToList())
            {
                if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy)
                {
                    if (!mb.awoken)
                    {
                        Wake(mb);
                    }
                    else if (mb.enabled && !mb.enableCalled)
                    {
                        mb.enableCalled = true;
                        Send(mb, "OnEnable");
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Activated(child.gameObject);
            }
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.enableCalled)
                    {
                        mb.enableCalled = false;
                        Send(mb, "OnDisable");
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivated(child.gameObject);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.enabled && !mb.awoken)
            {
                Wake(mb);
            }
            else if (mb.enabled && !mb.enableCalled)
            {
                mb.enableCalled = true;
                Send(mb, "OnEnable");
            }
            else if (!mb.enabled && mb.enableCalled)
            {
                mb.enableCalled = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            if (wasActive && !go.activeInHierarchy)
            {
                Deactivated(go);
            }
            else if (!wasActive && go.activeInHierarchy)
            {
                Activated(go);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (!(obj is null) && !obj.destroyed && !destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        /// <summary>Destroys at once: OnDisable and OnDestroy run, the object leaves the hierarchy.</summary>
        public static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    Deactivated(go);
                }
                DestroyTree(go);
                if (go.transform.parentValue != null)
                {
                    go.transform.parentValue.children.Remove(go.transform);
                }
                roots.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.enableCalled)
                    {
                        mb.enableCalled = false;
                        Send(mb, "OnDisable");
                    }
                    if (mb.awoken)
                    {
                        Send(mb, "OnDestroy");
                    }
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            go.components.ForEach(c => c.destroyed = true);
            go.transform.children.ForEach(c => MarkDestroyed(c.gameObject));
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    Send(mb, "OnDestroy");
                }
                c.destroyed = true;
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                DestroyTree(child.gameObject);
            }
            go.destroyed = true;
        }

        /// <summary>Sends OnApplicationQuit to every live script.</summary>
        internal static void Quit()
        {
            foreach (MonoBehaviour mb in AllSceneObjects().SelectMany(g => g.components).OfType<MonoBehaviour>().Where(m => m.awoken).ToList())
            {
                Send(mb, "OnApplicationQuit");
            }
        }

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine(owner, routine, methodName);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.finished = true;
                return co;
            }
            owner.coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.finished)
            {
                IEnumerator top = co.stack.Peek();
                bool more = false;
                Guard(() => more = top.MoveNext());
                if (co.finished)
                {
                    break;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.finished = true;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingFor = current;
                co.yieldFrame = Time.frameCount;
                if (current is WaitForSeconds wait)
                {
                    co.resumeTime = Time.time + wait.seconds;
                }
                return;
            }
            co.owner.coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.waitingFor)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame && co.yieldFrame <= Time.frameCount;
                case WaitForSeconds _:
                    return !endOfFrame && Time.time >= co.resumeTime;
                case AsyncOperation op:
                    return !endOfFrame && op.isDone;
                case CustomYieldInstruction custom:
                    return !endOfFrame && !custom.keepWaiting;
                case Coroutine other:
                    return !endOfFrame && other.finished;
                default:
                    return !endOfFrame && co.yieldFrame < Time.frameCount;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            var all = AllSceneObjects().SelectMany(g => g.components).OfType<MonoBehaviour>().SelectMany(m => m.coroutines).ToList();
            foreach (Coroutine co in all)
            {
                if (co.finished || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.owner.coroutines.Remove(co);
                    co.finished = true;
                }
                else if (Ready(co, endOfFrame))
                {
                    Advance(co);
                }
            }
        }

        #endregion

        #region Instantiate

        internal static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = Clone(source, map);
            clone.name = source.name + "(Clone)";
            SetInScene(clone);
            if (parent != null)
            {
                clone.transform.parentValue = parent;
                parent.children.Add(clone.transform);
            }
            else
            {
                roots.Add(clone);
            }
            Activated(clone);
            return map[original];
        }

        /// <summary>A copy outside every scene, with serialized fields copied and inner references mapped.</summary>
        internal static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = CloneTree(source, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from)
                {
                    Serialization.CopyFields(from, (Component)pair.Value, map);
                }
            }
            return clone;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, false, source.transform is RectTransform);
            clone.activeSelfValue = source.activeSelfValue;
            clone.hideFlags = source.hideFlags;
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.components.Skip(1))
            {
                map[c] = clone.AddComponentInternal(c.GetType());
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.transform.parentValue = clone.transform;
                clone.transform.children.Add(childClone.transform);
            }
            return clone;
        }

        internal static void SetInScene(GameObject go)
        {
            go.inScene = true;
            foreach (Transform child in go.transform.children)
            {
                SetInScene(child.gameObject);
            }
        }

        #endregion

        /// <summary>A fresh start of the player (tests): every object is gone, nothing is pending, quitting is undone.</summary>
        public static void Reset()
        {
            roots.ForEach(MarkDestroyed);
            roots.Clear();
            Application.Restart();
            PlayerPrefs.Reload();
            SceneManagement.SceneManager.LoadScene(null);
            destroyQueue.Clear();
            pendingStart.Clear();
            Exceptions.Clear();
            Time.time = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}
