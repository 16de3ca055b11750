// Stand-in for the Unity engine: only the members that GeneratorMod and the example call, and one
// frame loop (Engine.Step) that the example drives in place of the engine's own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None, HideAndDontSave }

    // Only carried from one item to another; the stand-in does no rotation.
    public struct Quaternion { }

    public class Object
    {
        public string name;
        public HideFlags hideFlags;

        // The stand-in has no scenes to unload, so every object already survives.
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>
        /// This stub destroys the object at once, while Unity defers Destroy to the end of the
        /// frame.
        /// </summary>
        public static void Destroy(Object obj) => DestroyImmediate(obj);

        public static void DestroyImmediate(Object obj)
        {
            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                return;
            }

            var gameObject = (GameObject)obj;
            if (!Engine.live.Remove(gameObject)) return;
            foreach (Component behaviour in gameObject.components.ToArray()) Engine.Call(behaviour, "OnDestroy");
        }

        // Copies the object and its components' fields; a UnityEvent gets a new, empty event, as
        // Unity does not copy listeners added at run time. Awake runs only where the copy is active
        // in the hierarchy.
        public static GameObject Instantiate(GameObject original, Transform parent = null, bool worldPositionStays = false)
        {
            var copy = new GameObject(original.name + "(Clone)") { activeSelf = original.activeSelf };
            copy.transform.parent = parent;
            foreach (Component source in original.components)
            {
                var component = (Component)Activator.CreateInstance(source.GetType(), true);
                for (Type type = source.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    // This stub copies every field, serialized or not, and a reference to the
                    // original's components still points at them in the copy, while Unity copies
                    // serialized fields and remaps such references to the copy.
                    foreach (FieldInfo field in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        field.SetValue(component, field.FieldType == typeof(Events.UnityEvent) ? new Events.UnityEvent() : field.GetValue(source));
                }
                copy.Attach(component, false);
            }

            if (copy.activeInHierarchy)
            {
                foreach (Component component in copy.components.ToArray()) Engine.Call(component, "Awake");
            }
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.live.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform;
        public bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.live.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// This stub only sets the flag, so a component added while the object was inactive never
        /// gets Awake, while Unity runs Awake when the object is first activated.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T(), true);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        internal Component Attach(Component component, bool wake)
        {
            component.gameObject = this;
            components.Add(component);
            if (wake && activeInHierarchy) Engine.Call(component, "Awake");
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Transform parent;
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake runs on the new instance here, while Unity calls it on a new ScriptableObject.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime => time;
        public static float unscaledDeltaTime => deltaTime;
    }

    public static class Mathf
    {
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Random
    {
        static readonly System.Random Source = new System.Random();

        /// <summary>
        /// This stub never returns the maximum, while Unity's float Range can.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)Source.NextDouble() * (maxInclusive - minInclusive);
    }

    /// <summary>The engine's frame loop, which the example calls in place of Unity's.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float resumeAt)> waiting = new();

        /// <summary>Advances game time by one frame, updates the live behaviours, then resumes due coroutines.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (GameObject gameObject in live.ToArray())
            {
                if (!gameObject.activeInHierarchy) continue;
                foreach (Component behaviour in gameObject.components.ToArray()) Call(behaviour, "Update");
            }

            foreach (var entry in waiting.ToArray())
            {
                if (entry.resumeAt > Time.time) continue;
                waiting.Remove(entry);
                // Here a waiting coroutine ends only when its object is destroyed, while Unity
                // also stops it when the object is deactivated.
                if (live.Contains(entry.owner.gameObject)) Resume(entry.owner, entry.routine);
            }
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (!routine.MoveNext()) return;
            float wait = routine.Current is WaitForSeconds seconds ? seconds.seconds : 0f;
            waiting.Add((owner, routine, Time.time + wait));
        }

        // Unity calls its messages by name, whatever their access, so Harmony's patches on them apply.
        internal static void Call(Component target, string message)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (method == null) continue;
                method.Invoke(target, null);
                return;
            }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}
