// Stand-in for Unity's player loop: frames, Time, coroutines, Input, Application and Debug, stepped one fixed frame at a time by the host or a test.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Action> tickers = new List<Action>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static readonly HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static long serial;
        static bool inFrame;

        /// <summary>Exceptions thrown by game code during the loop, as Unity would log them.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static long NextSerial()
        {
            return ++serial;
        }

        static int version;
        static int runningVersion = -1;
        static List<MonoBehaviour> running;

        /// <summary>Marks the set of running behaviours as changed.</summary>
        internal static void Changed()
        {
            version++;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            Changed();
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(o => !o.destroyed && !o.IsAsset).ToList();
        }

        /// <summary>The live objects of the scene, oldest first.</summary>
        public static IEnumerable<GameObject> Objects { get { return LiveObjects(); } }

        public static void AddTicker(Action tick)
        {
            tickers.Add(tick);
        }

        static readonly List<Action> resets = new List<Action>();

        /// <summary>Registers what a fresh start clears besides the objects, such as running tweens.</summary>
        public static void AddReset(Action reset)
        {
            resets.Add(reset);
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Step()
        {
            // Only Start, Update, coroutines and the registered tickers run in a frame, and each
            // frame advances by exactly FrameTime; Unity's FixedUpdate, LateUpdate and physics
            // steps have no counterpart here.
            inFrame = true;
            Time.Advance(FrameTime);
            Input.BeginFrame();
            Guard(EventSystems.PointerDrags.Process);
            List<MonoBehaviour> behaviours = Running();
            foreach (MonoBehaviour b in behaviours)
            {
                if (!started.Contains(b) && Runs(b))
                {
                    started.Add(b);
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (started.Contains(b) && Runs(b))
                {
                    Send(b, "Update");
                }
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.coroutines.Count > 0)
                {
                    foreach (Coroutine c in b.coroutines.ToArray())
                    {
                        c.Tick(false);
                    }
                }
            }
            foreach (Action tick in tickers.ToArray())
            {
                Guard(tick);
            }
            foreach (MonoBehaviour b in Running())
            {
                if (b.coroutines.Count > 0)
                {
                    foreach (Coroutine c in b.coroutines.ToArray())
                    {
                        c.Tick(true);
                    }
                }
            }
            ProcessDestroys();
            Input.EndFrame();
            inFrame = false;
            SceneManagement.SceneManager.LoadPending();
        }

        /// <summary>Runs frames for the given seconds of unscaled time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !Application.quitRequested; i++)
            {
                Step();
            }
        }

        /// <summary>Destroys every object and resets time, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList())
            {
                if (!go.destroyed && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            Changed();
            foreach (Action reset in resets)
            {
                reset();
            }
            destroyQueue.Clear();
            awoken.Clear();
            started.Clear();
            Errors.Clear();
            Time.Reset();
            Input.Clear();
            Application.quitRequested = false;
            SceneManagement.SceneManager.Clear();
            Resources.Clear();
        }

        static List<MonoBehaviour> Running()
        {
            if (runningVersion == version)
            {
                return running;
            }
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy || go.IsAsset)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour b && awoken.Contains(b))
                    {
                        list.Add(b);
                    }
                }
            }
            running = list;
            runningVersion = version;
            return list;
        }

        static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                Report(e);
            }
        }

        /// <summary>Keeps an exception thrown by game code and logs it, as Unity's console would.</summary>
        internal static void Report(Exception e, string context = "")
        {
            Errors.Add(e);
            Debug.LogError(context + e);
        }

        static MethodInfo Message(Type type, string name)
        {
            if (!messages.TryGetValue(type, out var table))
            {
                table = new Dictionary<string, MethodInfo>();
                messages[type] = table;
            }
            if (!table.TryGetValue(name, out var method))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                table[name] = method;
            }
            return method;
        }

        internal static void Send(MonoBehaviour b, string name)
        {
            MethodInfo m = Message(b.GetType(), name);
            if (m == null)
            {
                return;
            }
            try
            {
                // The return value is dropped, so a Start declared as IEnumerator runs only to its
                // first yield and never resumes, unlike Unity, which runs such a Start as a
                // coroutine.
                m.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        internal static void Awaken(Component c)
        {
            if (c is MonoBehaviour b && !awoken.Contains(b) && !b.destroyed && b.gameObject.activeInHierarchy && !b.gameObject.IsAsset)
            {
                awoken.Add(b);
                Changed();
                Send(b, "Awake");
                if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    Send(b, "OnEnable");
                }
            }
        }

        internal static void AwakenTree(GameObject go)
        {
            if (!go.activeInHierarchy || go.IsAsset)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                Awaken(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                AwakenTree(child.gameObject);
            }
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            Changed();
            if (go.IsAsset)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    if (active)
                    {
                        if (!awoken.Contains(b))
                        {
                            Awaken(b);
                        }
                        else if (b.enabled)
                        {
                            Send(b, "OnEnable");
                        }
                    }
                    else
                    {
                        b.StopAllCoroutines();
                        if (awoken.Contains(b) && b.enabled)
                        {
                            Send(b, "OnDisable");
                        }
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    ActiveChanged(child.gameObject, active);
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour, bool value)
        {
            if (behaviour is MonoBehaviour b && awoken.Contains(b) && b.gameObject.activeInHierarchy)
            {
                Send(b, value ? "OnEnable" : "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (!ReferenceEquals(obj, null))
            {
                destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            }
        }

        static void ProcessDestroys()
        {
            foreach (var entry in destroyQueue.ToArray())
            {
                if (entry.Value <= Time.time + 1e-6f)
                {
                    destroyQueue.Remove(entry);
                    DestroyNow(entry.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            Changed();
            if (obj is GameObject go)
            {
                go.transform.SetParent(null, true);
                DestroyTree(go);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && active && b.enabled && awoken.Contains(b))
                {
                    Send(b, "OnDisable");
                }
            }
            go.destroyed = true;
            foreach (Component c in go.components.ToArray())
            {
                DestroyComponent(c);
            }
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                b.StopAllCoroutines();
                if (awoken.Contains(b))
                {
                    Send(b, "OnDestroy");
                    awoken.Remove(b);
                }
                started.Remove(b);
            }
            c.destroyed = true;
        }

        internal static bool InFrame { get { return inFrame; } }
    }

    public static class Time
    {
        static float scale = 1;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Unity reports real elapsed time here; this returns the simulated unscaled time, so it
        /// moves only when Step runs.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value; }
        }

        internal static void Advance(float frame)
        {
            unscaledDeltaTime = frame;
            deltaTime = frame * scale;
            time += deltaTime;
            unscaledTime += frame;
            frameCount++;
        }

        internal static void Reset()
        {
            scale = 1;
            deltaTime = 0;
            unscaledDeltaTime = 0;
            time = 0;
            unscaledTime = 0;
            frameCount = 0;
        }
    }

    public class YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;

        public WaitForSecondsRealtime(float time)
        {
            until = Time.unscaledTime + time;
        }

        public override bool keepWaiting { get { return Time.unscaledTime < until - 1e-6f; } }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waiting;
        float resumeAt;
        bool done;

        internal IEnumerator Root { get; private set; }
        internal string MethodName { get; private set; }

        Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            Root = routine;
            MethodName = methodName;
            stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, methodName);
            owner.coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        internal void Tick(bool endOfFrame)
        {
            if (done || owner.destroyed)
            {
                return;
            }
            if (endOfFrame != waiting is WaitForEndOfFrame)
            {
                return;
            }
            if (waiting is WaitForSeconds)
            {
                if (Time.time < resumeAt - 1e-6f)
                {
                    return;
                }
            }
            else if (waiting is Coroutine other)
            {
                if (!other.done)
                {
                    return;
                }
            }
            else if (waiting is CustomYieldInstruction custom)
            {
                if (custom.keepWaiting)
                {
                    return;
                }
            }
            Advance();
        }

        void Advance()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved = false;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Player.Report(e);
                    Stop();
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                waiting = y;
                if (y is WaitForSeconds w)
                {
                    resumeAt = Time.time + w.seconds;
                }
                return;
            }
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        static bool held;
        static bool heldBefore;
        static Vector3 pointer;
        static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();

        /// <summary>Feeds the mouse (the player's finger) for the next frames.</summary>
        public static void SetMouse(Vector3 position, bool pressed)
        {
            pointer = position;
            held = pressed;
        }

        /// <summary>Feeds a key press for the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            nextKeys.Add(key);
        }

        internal static void BeginFrame()
        {
            keys = nextKeys;
            nextKeys = new HashSet<KeyCode>();
        }

        internal static void EndFrame()
        {
            heldBefore = held;
        }

        internal static void Clear()
        {
            held = false;
            heldBefore = false;
            keys.Clear();
            nextKeys.Clear();
        }

        public static Vector3 mousePosition { get { return pointer; } }
        /// <summary>
        /// Touch input cannot be fed. touchCount is always zero, and GetTouch returns a default
        /// Touch for any index, whereas Unity reports the device's current touches.
        /// </summary>
        public static int touchCount { get { return 0; } }

        public static Touch GetTouch(int index)
        {
            return new Touch();
        }

        /// <summary>
        /// Only button 0 can be pressed, through SetMouse, and every other button reads as never
        /// pressed, unlike Unity, where the other buttons follow the real mouse.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && held && !heldBefore;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && held;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !held && heldBefore;
        }

        /// <summary>
        /// A key reads as down only in the frame after PressKey fed it, whereas Unity reads the
        /// real keyboard.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key);
        }
    }

    public static class Application
    {
        static string dataPath;

        /// <summary>
        /// Unity's persistentDataPath is fixed per platform and read-only. Here it comes from the
        /// GAME_DATA environment variable or a data folder under the current directory, a setter
        /// can replace it, and the folder is created on every read.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Directory.GetCurrentDirectory(), "data");
                }
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set { dataPath = value; }
        }

        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Step ignores this value and always advances one FrameTime, unlike Unity, where it paces
        /// the frames.
        /// </summary>
        public static int targetFrameRate { get; set; }
        public static bool quitRequested { get; internal set; }

        /// <summary>
        /// Unity ends the player here, but this only sets quitRequested. That flag stops Run before
        /// its next frame, while a direct call to Step still runs.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
        }
    }

    public static class Debug
    {
        /// <summary>Where log lines go; standard error unless the host or a test points it elsewhere.</summary>
        public static TextWriter Output = Console.Error;

        public static void Log(object message)
        {
            Output.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Output.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Output.WriteLine("Error: " + message);
        }
    }
}
