// Stand-in for the Unity engine's view and animation parts (UnityEngine.Camera, Cursor, GUI,
// Animator). Nothing is rendered: GUI records the text it draws each frame, and a button is pressed
// by the host's click at a point inside it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera in the scene.</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsByType<Camera>(FindObjectsSortMode.None))
                    if (c.enabled) return c;
                return null;
            }
        }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class GUI
    {
        /// <summary>The text drawn in this frame's OnGUI, in drawing order.</summary>
        public static readonly List<string> Drawn = new List<string>();
        /// <summary>Where the host clicks in this frame, if anywhere.</summary>
        public static Vector2? Click;

        public static void Box(Rect position, string text) => Drawn.Add(text);
        public static void Label(Rect position, string text) => Drawn.Add(text);

        public static bool Button(Rect position, string text)
        {
            Drawn.Add($"[{text}]");
            return Click is Vector2 p && p.x >= position.x && p.x < position.x + position.width
                && p.y >= position.y && p.y < position.y + position.height;
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();

        public static int StringToHash(string name) => name.GetHashCode();
        public void SetFloat(int id, float value) => _floats[id] = value;
        public float GetFloat(string name) => _floats.GetValueOrDefault(StringToHash(name));
    }
}
