// Stand-in for the Unity engine's scene objects (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform), its Debug and Time, and the attributes the scripts carry.
// The scene is the list of live GameObjects kept by PlayerLoop.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None }

    public class Object
    {
        public virtual string name { get; set; }

        // Components of live objects that are active in the hierarchy, in the order they were added.
        private static IEnumerable<T> Live<T>() where T : Object =>
            PlayerLoop.Objects.Where(go => go.activeInHierarchy).SelectMany(go => go.Components.OfType<T>());

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => Live<T>().ToArray();
        public static T FindFirstObjectByType<T>() where T : Object => Live<T>().FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => Live<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            PlayerLoop.Objects.Add(this);
            var t = new Transform();
            t.gameObject = this;
            Components.Add(t);
        }

        public Transform transform => (Transform)Components[0];
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes here, while Unity also calls OnDisable or OnEnable on the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            Components.Add(c);
            if (c is MonoBehaviour mb) PlayerLoop.Add(mb);
            return c;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        // Only objects active in the hierarchy are found.
        public static GameObject Find(string name) =>
            PlayerLoop.Objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.GetComponent<T>() is T found) return found;
            return default;
        }

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>
        /// Inactive children are searched too, unlike Unity, whose default skips objects not active
        /// in the hierarchy.
        /// </summary>
        public T[] GetComponentsInChildren<T>() =>
            gameObject.Components.OfType<T>()
                .Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public class Transform : Component
    {
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            // Parent scale is left out of the world position here, though Unity applies it.
            get => parent == null ? _localPosition : parent.position + parent.rotation * _localPosition;
            set => _localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? _localRotation : parent.rotation * _localRotation;
            set => _localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        // With worldPositionStays the world pose is kept; else the local pose is, now under the new parent.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays) SetPositionAndRotation(p, r);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts a fixed 0.02 s here, while Unity measures the real time between
        /// frames.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static int frameCount { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public class DisallowMultipleComponent : Attribute { }
}
