// Stand-in for the Unity engine: the Player host API, the frame loop, the life cycle and the coroutine runner.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        public static float FrameStep = 1f / 30f;
        public static bool Paused;
        public static RuntimePlatform Platform;
        public static bool Offline;
        public static string DataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "standin-data-" + Guid.NewGuid().ToString("N"))).FullName;
        public static Dictionary<string, string> Hosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public static int ScreenWidth, ScreenHeight, SystemMemorySize;
        public static float ScreenDpi;
        public static string OperatingSystem, DeviceModel;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly HashSet<KeyCode> keysNow = new HashSet<KeyCode>();
        internal static float time;
        internal static int frame;
        static bool loaded;
        static readonly HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
        static readonly List<string[]> messages = new List<string[]>();
        static readonly List<KeyValuePair<float, Action>> scheduled = new List<KeyValuePair<float, Action>>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();

        static Player()
        {
            Defaults();
        }

        static void Defaults()
        {
            Platform = RuntimePlatform.Android;
            Offline = false;
            Paused = false;
            OperatingSystem = "Android OS 14 / API-34 (UP1A.231005.007)";
            DeviceModel = "Stand-in Phone";
            ScreenWidth = 1280;
            ScreenHeight = 720;
            ScreenDpi = 320;
            SystemMemorySize = 4096;
            Hosts.Clear();
        }

        internal static int downloads;

        // Web requests still under way, so a host can wait for them.
        public static int Downloads
        {
            get { return downloads; }
        }

        public static void Reset()
        {
            while (objects.Count > 0)
            {
                Transform root = objects[0].transform;
                while (root.parentTransform is not null)
                    root = root.parentTransform;
                DestroyTree(root.gameObject);
            }
            lock (messages)
            {
                messages.Clear();
                scheduled.Clear();
            }
            coroutines.Clear();
            keysNow.Clear();
            keysNext.Clear();
            time = 0;
            frame = 0;
            loaded = false;
            Defaults();
        }

        // Awake and OnEnable for every component of every active object, in creation order.
        public static void LoadScene()
        {
            loaded = true;
            foreach (GameObject go in objects.ToArray())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour b)
                        Sync(b);
                }
            }
        }

        public static void Frame()
        {
            if (Paused)
                return;
            List<MonoBehaviour> all = Behaviours();
            frame++;
            time += FrameStep;
            keysNow.Clear();
            keysNow.UnionWith(keysNext);
            keysNext.Clear();
            List<string[]> sends;
            List<KeyValuePair<float, Action>> due;
            lock (messages)
            {
                sends = new List<string[]>(messages);
                messages.Clear();
                due = scheduled.FindAll(s => s.Key <= time);
                scheduled.RemoveAll(s => s.Key <= time);
            }
            foreach (string[] m in sends)
            {
                GameObject go = GameObject.Find(m[0]);
                if (go == null)
                    Debug.LogWarning("SendMessage: object " + m[0] + " not found!");
                else
                    go.SendMessage(m[1], m[2]);
            }
            foreach (KeyValuePair<float, Action> s in due)
            {
                try
                {
                    s.Value();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            foreach (MonoBehaviour b in all)
            {
                if (b.live && !b.started)
                {
                    b.started = true;
                    if (Call(b, "Start", null) is IEnumerator routine)
                        b.StartCoroutine(routine);
                }
            }
            // Only Update runs each frame. Unity also calls FixedUpdate and LateUpdate, and
            // nothing here invokes them.
            foreach (MonoBehaviour b in all)
            {
                if (b.live && b.started)
                    Call(b, "Update", null);
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.Ready())
                    c.Step();
            }
            coroutines.RemoveAll(c => c.done);
            keysNow.Clear();
        }

        public static void Pause()
        {
            if (Paused)
                return;
            Broadcast("OnApplicationPause", true);
            Paused = true;
        }

        public static void Resume()
        {
            if (!Paused)
                return;
            Paused = false;
            Broadcast("OnApplicationPause", false);
        }

        public static void Quit()
        {
            // Only OnApplicationQuit is sent. Unity then also disables and destroys every object,
            // calling OnDisable and OnDestroy.
            Broadcast("OnApplicationQuit", null);
        }

        // Input.GetKeyDown(key) is true during the next Frame.
        public static void PressKey(KeyCode key)
        {
            keysNext.Add(key);
        }

        // Like Android's UnitySendMessage: delivered in the next Frame.
        public static void SendMessage(string objectName, string method, string text)
        {
            lock (messages)
                messages.Add(new[] { objectName, method, text ?? "" });
        }

        // Runs the action on the main thread in the first Frame when Time.time >= now + delay.
        public static void Schedule(float delaySeconds, Action action)
        {
            lock (messages)
                scheduled.Add(new KeyValuePair<float, Action>(time + delaySeconds, action));
        }

        static void Broadcast(string method, object arg)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
                    Call(b, method, arg);
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
            {
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour b)
                        list.Add(b);
                }
            }
            return list;
        }

        // Brings a behaviour's life cycle in line with its object's state: Awake, OnEnable, OnDisable.
        internal static void Sync(MonoBehaviour b, bool dying = false)
        {
            if (!loaded)
                return;
            bool active = !dying && !b.destroyed && b.gameObject.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake", null);
                active = !b.destroyed && b.gameObject.activeInHierarchy;
            }
            if (active && !b.live)
            {
                b.live = true;
                Call(b, "OnEnable", null);
            }
            else if (!active && b.live)
            {
                b.live = false;
                Call(b, "OnDisable", null);
            }
            if (!active)
                StopCoroutines(b, null);
        }

        internal static void SyncTree(GameObject go)
        {
            if (!loaded)
                return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b)
                    Sync(b);
            }
            foreach (Transform child in go.transform.children.ToArray())
                SyncTree(child.gameObject);
        }

        internal static void DestroyTree(GameObject go)
        {
            if (go.destroyed)
                return;
            foreach (Transform child in go.transform.children.ToArray())
                DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is Transform))
                    DestroyComponent(c);
            }
            go.destroyed = true;
            go.transform.destroyed = true;
            go.transform.parentTransform?.children.Remove(go.transform);
            objects.Remove(go);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.destroyed)
                return;
            if (c is MonoBehaviour b)
            {
                Sync(b, true);
                StopCoroutines(b, null);
                if (b.awoken)
                    Call(b, "OnDestroy", null);
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        // Finds an instance method by name on the type or its bases, any visibility: no parameter
        // when arg is null, else one parameter that takes an arg. Cached per type.
        internal static MethodInfo FindMethod(Type type, string name, Type arg)
        {
            var key = (type, name, arg);
            if (methods.TryGetValue(key, out MethodInfo found))
                return found;
            for (Type t = type; found == null && t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] p = m.GetParameters();
                    if (m.Name == name && !m.IsGenericMethodDefinition && (arg == null ? p.Length == 0 : p.Length == 1 && p[0].ParameterType.IsAssignableFrom(arg)))
                    {
                        found = m;
                        break;
                    }
                }
            }
            methods[key] = found;
            return found;
        }

        internal static object Call(MonoBehaviour b, string name, object arg)
        {
            MethodInfo m = FindMethod(b.GetType(), name, arg?.GetType());
            return m == null ? null : Invoke(b, m, arg == null ? null : new[] { arg });
        }

        // Unity catches what a script throws and logs it as an exception.
        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, name);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (Coroutine c in coroutines)
            {
                if (ReferenceEquals(c.owner, owner) && (name == null || c.name == name))
                    c.done = true;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    // A running coroutine: a stack of nested enumerators and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string name;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        int yieldFrame;
        float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            this.owner = owner;
            this.name = name;
            stack.Push(routine);
        }

        internal bool Ready()
        {
            if (Player.frame <= yieldFrame)
                return false;
            switch (wait)
            {
                case WaitForSeconds _:
                    return Player.time >= resumeTime;
                case AsyncOperation a:
                    return a.isDone;
                case WWW w:
                    return w.isDone;
                // A yielded Coroutine falls here, so the caller resumes next frame. Unity waits
                // until that coroutine has finished.
                default:
                    return true;
            }
        }

        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    done = true;
                    Debug.LogException(e);
                    return;
                }
                if (done)
                    return;
                if (!more)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator inner)
                {
                    stack.Push(inner);
                    continue;
                }
                wait = top.Current;
                yieldFrame = Player.frame;
                if (wait is WaitForSeconds w)
                    resumeTime = Player.time + w.seconds;
                return;
            }
        }
    }
}
