// The host's part of the Unity engine stand-in: it steps frames (Start, Update, coroutines,
// end-of-frame destroys and scene loads), sets the keys and mouse buttons pressed in a frame and
// the map point under the mouse, and loads the scenes that the host registered by name. Game code
// never calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static string sceneToLoad;
        private static bool loadingScene;

        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<int> buttonsDown = new HashSet<int>();
        internal static int frameCount;

        /// <summary>
        /// Set by Application.Quit; the host's loop ends when it is.
        /// </summary>
        public static bool quitRequested;

        /// <summary>
        /// The world point under the mouse, if any: the colliders over it are told OnMouseOver
        /// every frame, as Unity tells them.
        /// </summary>
        public static Vector2? mousePoint;

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>
        /// Destroys every object not kept with DontDestroyOnLoad, builds the scene, then wakes its
        /// objects, so Awake sees the fields the scene set.
        /// </summary>
        public static void LoadScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                throw new ArgumentException("Scene '" + name + "' is not registered by the host");
            }
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.keptOnLoad).ToList())
            {
                DestroyNow(go);
            }
            SceneManagement.SceneManager.activeScene = new SceneManagement.Scene(name);
            int first = objects.Count;
            loadingScene = true;
            try
            {
                scenes[name]();
            }
            finally
            {
                loadingScene = false;
            }
            foreach (GameObject go in objects.Skip(first).Where(o => o.activeInHierarchy).ToList())
            {
                foreach (Behaviour behaviour in go.components.OfType<Behaviour>().ToList())
                {
                    Awaken(behaviour);
                }
            }
        }

        internal static void RequestScene(string name)
        {
            sceneToLoad = name;
        }

        /// <summary>
        /// One frame: input, time, Start, triggers, mouse, Update, coroutines, end of frame. As in
        /// Unity, an object made during a frame gets its Start before any trigger message.
        /// </summary>
        public static void Step(float deltaTime, IEnumerable<KeyCode> keys = null, IEnumerable<int> mouseButtons = null)
        {
            frameCount++;
            keysDown.Clear();
            buttonsDown.Clear();
            keysDown.UnionWith(keys ?? Enumerable.Empty<KeyCode>());
            buttonsDown.UnionWith(mouseButtons ?? Enumerable.Empty<int>());
            Time.Advance(deltaTime);

            List<MonoBehaviour> live = LiveBehaviours();
            foreach (MonoBehaviour behaviour in live)
            {
                if (!behaviour.started && IsRunning(behaviour))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            SendTriggerStays();
            MouseOver();
            foreach (MonoBehaviour behaviour in live)
            {
                if (behaviour.started && IsRunning(behaviour))
                {
                    Send(behaviour, "Update");
                }
            }
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (!coroutine.done && coroutine.frame != frameCount && !(coroutine.waitingFor is WaitForEndOfFrame) && IsReady(coroutine.waitingFor))
                {
                    Resume(coroutine);
                }
            }
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (!coroutine.done && coroutine.waitingFor is WaitForEndOfFrame)
                {
                    Resume(coroutine);
                }
            }
            coroutines.RemoveAll(c => c.done);
            foreach (Object obj in destroyQueue.ToList())
            {
                DestroyNow(obj);
            }
            destroyQueue.Clear();
            keysDown.Clear();
            buttonsDown.Clear();
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                LoadScene(name);
            }
        }

        /// <summary>
        /// Each pair of overlapping colliders tells each other's object OnTriggerStay, every frame
        /// they overlap, as Unity's trigger messages do.
        /// </summary>
        private static void SendTriggerStays()
        {
            List<Collider> colliders = LiveColliders();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Any two overlapping circles count, with no trigger flag or Rigidbody needed,
                    // and the message is sent every frame. Unity sends OnTriggerStay only when one
                    // collider is a trigger and one has a Rigidbody, and only on physics steps, so
                    // it is not always sent every frame.
                    if (!a.destroyed && !b.destroyed && Vector2.SqrMagnitude(a.transform.position - b.transform.position) <= (a.radius + b.radius) * (a.radius + b.radius))
                    {
                        Tell(a, "OnTriggerStay", b);
                        Tell(b, "OnTriggerStay", a);
                    }
                }
            }
        }

        private static void MouseOver()
        {
            if (mousePoint == null)
            {
                return;
            }
            foreach (Collider collider in LiveColliders())
            {
                if (Vector2.SqrMagnitude((Vector2)collider.transform.position - mousePoint.Value) <= collider.radius * collider.radius)
                {
                    Tell(collider, "OnMouseOver");
                }
            }
        }

        private static List<Collider> LiveColliders()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>()).ToList();
        }

        /// <summary>
        /// The message to the running behaviours of the collider's object.
        /// </summary>
        private static void Tell(Collider collider, string message, Collider argument = null)
        {
            foreach (MonoBehaviour behaviour in collider.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (IsRunning(behaviour))
                {
                    Send(behaviour, message, argument);
                }
            }
        }

        /// <summary>
        /// Clears every object, coroutine and scene request, for a fresh start.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList())
            {
                DestroyNow(go);
            }
            coroutines.Clear();
            destroyQueue.Clear();
            sceneToLoad = null;
            quitRequested = false;
            mousePoint = null;
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }

        private static bool IsRunning(Behaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        internal static void Awaken(Behaviour behaviour)
        {
            if (loadingScene)
            {
                return;
            }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.destroyed)
            {
                Send(behaviour, "OnEnable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (loadingScene)
            {
                return;
            }
            List<GameObject> affected = new List<GameObject>();
            CollectActive(go, affected);
            foreach (GameObject each in affected)
            {
                foreach (Behaviour behaviour in each.components.OfType<Behaviour>().ToList())
                {
                    if (nowActive)
                    {
                        Awaken(behaviour);
                    }
                    else
                    {
                        if (behaviour.awoken && behaviour.enabled)
                        {
                            Send(behaviour, "OnDisable");
                        }
                        StopCoroutines(c => c.owner == behaviour);
                    }
                }
            }
        }

        private static void CollectActive(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    CollectActive(child.gameObject, into);
                }
            }
        }

        /// <summary>
        /// Calls a message method declared by the component's class or its bases, public or not.
        /// A message that returns IEnumerator starts as a coroutine. Exceptions are logged.
        /// </summary>
        internal static void Send(Component component, string message, Collider argument = null)
        {
            MethodInfo method = FindMessage(component.GetType(), message, argument == null ? Type.EmptyTypes : new[] { typeof(Collider) });
            if (method == null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(component, argument == null ? null : new object[] { argument });
                if (result is IEnumerator routine && component is MonoBehaviour owner)
                {
                    owner.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        private static MethodInfo FindMessage(Type type, string message, Type[] parameters)
        {
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                    if (method != null)
                    {
                        break;
                    }
                }
                messages[(type, message)] = method;
            }
            return method;
        }

        internal static void DestroyLater(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform)
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component component in go.components.ToList())
                {
                    DestroyComponent(component);
                }
                go.transform.Detach();
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component component)
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component is Behaviour behaviour && behaviour.awoken)
            {
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    Send(behaviour, "OnDisable");
                }
                Send(behaviour, "OnDestroy");
            }
            StopCoroutines(c => c.owner == component);
            component.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Resume(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (Coroutine coroutine in coroutines.Where(c => which(c)))
            {
                coroutine.done = true;
            }
        }

        private static bool IsReady(object waitingFor)
        {
            switch (waitingFor)
            {
                case WaitForSeconds wait:
                    return Time.time >= wait.until;
                case Coroutine other:
                    return other.done;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Runs the routine to its next wait. A yielded IEnumerator runs nested, and its caller
        /// goes on as soon as it ends.
        /// </summary>
        private static void Resume(Coroutine coroutine)
        {
            coroutine.frame = frameCount;
            while (!coroutine.done)
            {
                IEnumerator top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine.done = true;
                    return;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    if (coroutine.stack.Count == 0)
                    {
                        coroutine.done = true;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds wait)
                {
                    wait.until = Time.time + wait.seconds;
                }
                coroutine.waitingFor = current;
                if (current is Coroutine || current is AsyncOperation)
                {
                    if (IsReady(current))
                    {
                        continue;
                    }
                }
                return;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal bool done;
        internal int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
    }
}
