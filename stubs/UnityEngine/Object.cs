// Stand-in for the game engine: objects, game objects and their components.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// A new object under parent with the original's local placement; each component is a new
        /// instance of the same type with the original's public and [SerializeField] fields.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent, bool instantiateInWorldSpace)
        {
            // Children of the original are not copied, unlike Unity, which clones the whole
            // hierarchy; instantiateInWorldSpace is ignored, so the local placement is always
            // kept.
            var copy = new GameObject(original.name + "(Clone)", true);
            copy.transform.SetParent(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (var component in original.components.Where(c => c is not Transform))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType());
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        {
                            var value = field.GetValue(component);
                            // Only arrays get their own copy; lists and nested serializable
                            // objects stay shared with the original, where Unity's serializer
                            // would copy them.
                            field.SetValue(clone, value is Array array ? array.Clone() : value);
                        }
                    }
                }
                copy.Attach(clone);
            }
            Host.Wake(copy.components);
            return copy;
        }

        /// <summary>Removes a component, or a game object with its components and children, at once.</summary>
        public static void Destroy(Object obj)
        {
            // Removal happens at once here, whereas Unity destroys at the end of the frame; a
            // Transform passed alone is skipped silently, where Unity logs an error.
            if (obj is GameObject gameObject)
            {
                foreach (var child in gameObject.transform.children.ToArray())
                {
                    Destroy(child.gameObject);
                }
                foreach (var component in gameObject.components.ToArray())
                {
                    Host.Remove(component);
                }
                gameObject.transform.SetParent(null);
                Host.objects.Remove(gameObject);
            }
            else if (obj is Component component && component is not Transform)
            {
                Host.Remove(component);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private readonly bool m_InScene;

        public Transform transform { get; }

        /// <summary>An object of the scene.</summary>
        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            m_InScene = inScene;
            transform = new Transform();
            Attach(transform);
            if (inScene)
            {
                Host.objects.Add(this);
            }
        }

        /// <summary>A prefab: a template that is not itself woken, updated or drawn.</summary>
        public static GameObject CreatePrefab(string name) => new GameObject(name, false);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Adds the types that [RequireComponent] names first; during play the new components wake at once.</summary>
        public T AddComponent<T>() where T : Component
        {
            var added = new List<Component>();
            var component = (T)Add(typeof(T), added);
            Host.Wake(added);
            return component;
        }

        private Component Add(Type type, List<Component> added)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!components.Any(require.type.IsInstanceOfType))
                {
                    Add(require.type, added);
                }
            }
            var component = (Component)Activator.CreateInstance(type);
            Attach(component);
            added.Add(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (m_InScene)
            {
                Host.Register(component);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;
    }
}
