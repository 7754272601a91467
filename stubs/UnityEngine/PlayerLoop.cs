// Stand-in for the Unity engine's player loop: the live scene, Awake on AddComponent, Start before a
// behaviour's first frame, then per frame FixedUpdate, one physics step, Update, LateUpdate and
// OnGUI, for the enabled behaviours on active objects, in the order they were added.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();

        /// <summary>Empties the scene and the engine's state, for a fresh start.</summary>
        public static void Reset()
        {
            Objects.Clear();
            Behaviours.Clear();
            Time.frameCount = 0;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        internal static void Add(MonoBehaviour mb)
        {
            Behaviours.Add(mb);
            Send(mb, "Awake");
        }

        /// <summary>Runs one frame.</summary>
        public static void RunFrame()
        {
            List<MonoBehaviour> due;
            while ((due = Running().Where(b => !b.started).ToList()).Count > 0)
                foreach (var b in due) { b.started = true; Send(b, "Start"); }

            SendAll("FixedUpdate");
            foreach (var body in Object.FindObjectsByType<Rigidbody>(FindObjectsSortMode.None)) body.Step();
            SendAll("Update");
            SendAll("LateUpdate");
            GUI.Drawn.Clear();
            SendAll("OnGUI");
            Time.frameCount++;
        }

        private static List<MonoBehaviour> Running() =>
            Behaviours.Where(b => b.enabled && b.gameObject.activeInHierarchy).ToList();

        private static void SendAll(string message)
        {
            foreach (var b in Running()) Send(b, message);
        }

        private static void Send(MonoBehaviour b, string message)
        {
            for (var t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                                    null, System.Type.EmptyTypes, null);
                if (m != null) { m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null); return; }
            }
        }
    }
}
