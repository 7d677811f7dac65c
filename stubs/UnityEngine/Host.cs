// Stand-in for the game engine's player: the scene's objects, the start of play, the frame loop,
// and the input, time and quit calls that the scripts make of it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static bool s_Playing;

        /// <summary>The objects of the scene, prefabs left out.</summary>
        public static readonly List<GameObject> objects = new List<GameObject>();

        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static bool quitting;

        /// <summary>Destroys every object of the scene and leaves the host as before play.</summary>
        public static void Reset()
        {
            foreach (var gameObject in objects.ToArray())
            {
                Object.Destroy(gameObject);
            }
            s_Playing = quitting = false;
            Time.timeScale = 1;
            ClearDrawings();
        }

        /// <summary>Sets a field of a component by name, as the scene file does before play.</summary>
        public static void Set(Component component, string field, object value)
        {
            FieldInfo info = null;
            for (var type = component.GetType(); info == null; type = type.BaseType)
            {
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            info.SetValue(component, value);
        }

        /// <summary>Enters play: the scene is deserialized, then every component wakes.</summary>
        public static void Play()
        {
            foreach (var receiver in objects.SelectMany(o => o.components).OfType<ISerializationCallbackReceiver>().ToArray())
            {
                receiver.OnBeforeSerialize();
                receiver.OnAfterDeserialize();
            }
            s_Playing = true;
            Wake(s_Behaviours.ToArray());
        }

        /// <summary>
        /// One frame of step seconds with the given keys pressed: components not yet started start
        /// (also those made while starting), then all update, then draw their gizmos. Returns false
        /// once Application.Quit was called.
        /// </summary>
        public static bool Frame(float step, params KeyCode[] keys)
        {
            Time.deltaTime = step * Time.timeScale;
            pressed.UnionWith(keys);
            ClearDrawings();
            MonoBehaviour[] starting;
            while ((starting = s_Behaviours.Where(b => !b.started).ToArray()).Length > 0)
            {
                foreach (var behaviour in starting)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            Send(s_Behaviours.ToArray(), "Update");
            Send(s_Behaviours.ToArray(), "OnDrawGizmos");
            pressed.Clear();
            return !quitting;
        }

        private static void ClearDrawings()
        {
            Gizmos.lines.Clear();
            Gizmos.cubes.Clear();
            Debug.lines.Clear();
        }

        internal static void Register(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                s_Behaviours.Add(behaviour);
            }
        }

        internal static void Wake(IEnumerable<Component> components)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>())
            {
                if (s_Playing && !behaviour.awoken && s_Behaviours.Contains(behaviour))
                {
                    behaviour.awoken = true;
                    Send(behaviour, "Awake");
                }
            }
        }

        internal static void Remove(Component component)
        {
            component.gameObject.components.Remove(component);
            if (component is MonoBehaviour behaviour && s_Behaviours.Remove(behaviour) && behaviour.awoken)
            {
                Send(behaviour, "OnDestroy");
            }
        }

        private static void Send(MonoBehaviour[] behaviours, string message)
        {
            foreach (var behaviour in behaviours.Where(s_Behaviours.Contains))
            {
                Send(behaviour, message);
            }
        }

        /// <summary>Calls the named parameterless method, public or not; what it throws is logged, as the engine does.</summary>
        private static void Send(MonoBehaviour behaviour, string message)
        {
            for (var type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (method != null)
                {
                    try
                    {
                        method.Invoke(behaviour, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogError(e.InnerException);
                    }
                    return;
                }
            }
        }
    }

    public enum KeyCode
    {
        Space,
        Q
    }

    public static class Input
    {
        /// <summary>True only in the frame in which the host pressed the key.</summary>
        public static bool GetKeyDown(KeyCode key) => Host.pressed.Contains(key);
    }

    public static class Time
    {
        /// <summary>The frame's step times timeScale.</summary>
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public static class Application
    {
        /// <summary>Ends the host's frame loop after this frame.</summary>
        public static void Quit() => Host.quitting = true;
    }
}
