// Stands in for the Unity player loop. Host API for the start and the tests: Engine.Frame() runs one frame,
// Engine.Reset() clears every object and pending state, Engine.Output is where a player's view is printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private const BindingFlags MessageFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static bool buildingScene;

        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>
        /// One call is one Unity frame, in this order: input, clock, pending Start calls, the fixed
        /// steps due, Update, coroutine steps, LateUpdate, audio time, queued destroys, then a
        /// pending scene load. Nothing is drawn, whereas Unity's loop renders after LateUpdate.
        /// </summary>
        public static void Frame()
        {
            UnityEngine.InputSystem.InputSystem.Update();
            Time.BeginFrame();

            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.started && behaviour.awoken && Runs(behaviour))
                {
                    behaviour.started = true;
                    if (Send(behaviour, "Start") is IEnumerator routine)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }
            while (Time.NextFixedStep())
            {
                SendToStarted("FixedUpdate");
            }
            SendToStarted("Update");
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                foreach (Coroutine coroutine in behaviour.coroutines.ToArray())
                {
                    if (!coroutine.done)
                    {
                        coroutine.Step();
                    }
                }
            }
            SendToStarted("LateUpdate");
            // Audio only keeps time here: each tracked source moves on by the frame's seconds and
            // nothing is mixed or heard, whereas Unity plays the sound on its audio device.
            AudioSource.AdvanceAll(Time.FrameSeconds);

            ProcessDestroyQueue();
            SceneManagement.SceneManager.LoadPending();
        }

        public static void Reset()
        {
            // Torn down as at quit: OnDisable and OnDestroy run, so what the objects hold (files, events) is let go.
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.transform.parent is null)
                {
                    DestroyGameObject(go);
                }
            }
            foreach (GameObject go in Objects.ToArray())
            {
                go.destroyed = true;
                foreach (Component component in go.components)
                {
                    component.destroyed = true;
                }
            }
            Objects.Clear();
            behaviours.Clear();
            lock (destroyQueue)
            {
                destroyQueue.Clear();
            }
            buildingScene = false;
            AudioSource.playing.Clear();
            SceneManagement.SceneManager.Reset();
            UnityEngine.InputSystem.InputSystem.Reset();
            Time.Reset();
            PlayerPrefs.Reset();
        }

        internal static void Register(GameObject go)
        {
            Objects.Add(go);
        }

        internal static void QueueDestroy(Object obj)
        {
            // Finalizers (the GC's thread) destroy too: the queue is shared with the frame loop.
            lock (destroyQueue)
            {
                if (!destroyQueue.Contains(obj))
                {
                    destroyQueue.Add(obj);
                }
            }
        }

        private static void ProcessDestroyQueue()
        {
            while (true)
            {
                Object obj;
                lock (destroyQueue)
                {
                    if (destroyQueue.Count == 0)
                    {
                        return;
                    }
                    obj = destroyQueue[0];
                    destroyQueue.RemoveAt(0);
                }
                if (!obj.destroyed)
                {
                    obj.DestroyNow();
                }
            }
        }

        private static bool Runs(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        private static void SendToStarted(string message)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.started && Runs(behaviour))
                {
                    Send(behaviour, message);
                }
            }
        }

        // Calls the message method of that name the behaviour's class declares, whatever its access.
        private static object Send(MonoBehaviour behaviour, string message)
        {
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, MessageFlags, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void ComponentAdded(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            if (!buildingScene && behaviour.gameObject.activeInHierarchy)
            {
                Wake(behaviour);
            }
        }

        // Awake once, then OnEnable when enabled: what Unity does when a behaviour first becomes active.
        private static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.onEnableCalled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.onEnableCalled = true;
                Send(behaviour, "OnEnable");
            }
        }

        private static void Disable(MonoBehaviour behaviour)
        {
            if (behaviour.onEnableCalled)
            {
                behaviour.onEnableCalled = false;
                Send(behaviour, "OnDisable");
            }
        }

        internal static void EnabledChanged(MonoBehaviour behaviour, bool enabled)
        {
            if (buildingScene || behaviour.destroyed || !behaviour.gameObject.activeInHierarchy)
            {
                return;
            }
            if (enabled)
            {
                Wake(behaviour);
            }
            else
            {
                Disable(behaviour);
            }
        }

        // The object (and its children that are active themselves) became active or inactive in the hierarchy.
        internal static void HierarchyActivationChanged(GameObject go, bool active)
        {
            if (buildingScene)
            {
                return;
            }
            foreach (Component component in go.components.ToArray())
            {
                if (component is MonoBehaviour behaviour && !behaviour.destroyed)
                {
                    if (active)
                    {
                        Wake(behaviour);
                    }
                    else
                    {
                        Disable(behaviour);
                        behaviour.StopAllCoroutines();
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    HierarchyActivationChanged(child.gameObject, active);
                }
            }
        }

        // Wakes what a scene builder made, in the order it was made, as Unity does after loading a scene.
        internal static void WakeBuiltScene()
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                {
                    Wake(behaviour);
                }
            }
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            if (go.activeInHierarchy)
            {
                HierarchyActivationChanged(go, false);
            }
            DestroyTree(go);
            go.transform.Detach();
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component component in go.components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    DestroyBehaviour(behaviour);
                }
                else
                {
                    RemoveComponent(component);
                }
            }
            go.destroyed = true;
            Objects.Remove(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
        }

        internal static void DestroyComponent(Component component)
        {
            if (component is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + component.gameObject.name + "'.");
                return;
            }
            if (component is MonoBehaviour behaviour)
            {
                Disable(behaviour);
                DestroyBehaviour(behaviour);
            }
            else
            {
                RemoveComponent(component);
            }
            component.gameObject.components.Remove(component);
        }

        private static void DestroyBehaviour(MonoBehaviour behaviour)
        {
            behaviour.StopAllCoroutines();
            if (behaviour.awoken)
            {
                Send(behaviour, "OnDestroy");
            }
            behaviour.destroyed = true;
            behaviours.Remove(behaviour);
        }

        private static void RemoveComponent(Component component)
        {
            component.destroyed = true;
            if (component is AudioSource source)
            {
                AudioSource.playing.Remove(source);
            }
        }

        // Destroys every root object not kept with DontDestroyOnLoad (scene change).
        internal static void DestroySceneObjects()
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent is null && !go.keptOnLoad)
                {
                    DestroyGameObject(go);
                }
            }
            ProcessDestroyQueue();
        }
    }
}
