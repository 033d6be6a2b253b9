// Stands in for FalcoEngine's scene objects: GameObject, Transform, Component and MonoBehaviour.
// Scripts' Start, Update and FixedUpdate are found by name and run by Host.Frame.
using System.Collections.Generic;

namespace FalcoEngine
{
    public class GameObject
    {
        bool shown = true;
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform(this);
            Host.objects.Add(this);
        }

        public string name { get; set; }

        public Transform transform { get; }

        /// <summary>Shown or hidden; a change is printed.</summary>
        public bool enabled
        {
            get => shown;
            set
            {
                if (shown != value)
                {
                    shown = value;
                    Host.Shown(name, value);
                }
            }
        }

        internal bool activeInHierarchy => shown && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return null;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject gameObject in Host.objects)
            {
                if (!gameObject.destroyed && gameObject.name == name)
                {
                    return gameObject;
                }
            }
            return null;
        }
    }

    public class Transform
    {
        internal Transform(GameObject gameObject)
        {
            this.gameObject = gameObject;
        }

        public GameObject gameObject { get; }

        public Transform parent { get; set; }

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 scale { get; set; } = new Vector3(1, 1, 1);

        public Vector3 position
        {
            // A child's world position here is its parent's position plus the parent-rotated local
            // offset, with the parent's scale left out, whereas a scene hierarchy in a game engine
            // also multiplies that offset by the parent's scale.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : parent.rotation.Inverse() * (value - parent.position);
        }

        public Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;

        public Vector3 forward => rotation * Vector3.forward;
    }

    public class Component
    {
        bool on = true;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        /// <summary>A disabled script gets no Update; a UI element is shown or hidden (printed).</summary>
        public bool enabled
        {
            get => on;
            set
            {
                if (on != value)
                {
                    on = value;
                    if (this is UIElement)
                    {
                        Host.Shown(gameObject.name, value);
                    }
                }
            }
        }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        /// <summary>A copy with the same field values, for Prefab.Instantiate.</summary>
        internal Component CloneFor(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            copy.started = false;
            return copy;
        }
    }

    public class MonoBehaviour : Component
    {
        public AudioSource audioSource => GetComponent<AudioSource>();

        /// <summary>Removed at the end of the frame; Find skips it at once.</summary>
        public static void Destroy(GameObject gameObject)
        {
            gameObject.destroyed = true;
        }
    }
}
