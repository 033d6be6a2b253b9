// Stands in for UnityEngine.GameObject: a named, layered object with a Transform and components, active in
// itself and through its parents; AddComponent wakes the component when the object is active.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.Register(this);
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        /// <summary>
        /// Any int is kept as the layer in this stub, whereas Unity accepts only layers 0 to 31 and
        /// logs an error for any other value.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            active = value;
            if (wasActive != activeInHierarchy)
            {
                Engine.HierarchyActivationChanged(this, activeInHierarchy);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            foreach (object attribute in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in ((RequireComponent)attribute).Types)
                {
                    if (required != null && !required.IsAbstract && GetComponent(required) is null)
                    {
                        AddComponent(required);
                    }
                }
            }
            Component component;
            if (type == typeof(RectTransform) && !(components[0] is RectTransform))
            {
                // A RectTransform takes the place of the plain Transform, as in Unity.
                RectTransform rect = new RectTransform { gameObject = this };
                rect.CopyFrom(transform);
                components[0] = rect;
                return rect;
            }
            component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.ComponentAdded(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (type.IsInstanceOfType(component) && !component.destroyed)
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component component in components)
            {
                if (component is T t && !component.destroyed)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T), false);
        }

        internal Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return null;
            }
            Component own = GetComponent(type);
            if (own is not null)
            {
                return own;
            }
            foreach (Transform child in transform.children)
            {
                Component found = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (found is not null)
                {
                    return found;
                }
            }
            return null;
        }

        internal Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; t is not null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    Component found = t.gameObject.GetComponent(type);
                    if (found is not null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.Objects)
            {
                if (go.name == name && go.activeInHierarchy && !go.destroyed)
                {
                    return go;
                }
            }
            return null;
        }

        internal override void DestroyNow()
        {
            Engine.DestroyGameObject(this);
        }
    }
}
