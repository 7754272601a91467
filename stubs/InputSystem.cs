// Stand-in for Unity's Input System package (UnityEngine.InputSystem: Keyboard, Mouse and their
// controls; UnityEngine.InputSystem.UI.InputSystemUIInputModule). The host sets Keyboard.current
// and Mouse.current and gives each frame's state through Set. Also Unity UI's EventSystem
// (UnityEngine.EventSystems), a component and nothing more.
namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        public bool isPressed { get; private set; }
        public bool wasPressedThisFrame { get; private set; }

        /// <summary>The button's state for a new frame: pressed this frame when down now and up before.</summary>
        public void Set(bool down)
        {
            wasPressedThisFrame = down && !isPressed;
            isPressed = down;
        }
    }

    public class KeyControl : ButtonControl { }

    public class Vector2Control
    {
        private Vector2 _value;
        public Vector2 ReadValue() => _value;
        public void Set(Vector2 value) => _value = value;
    }
}

namespace UnityEngine.InputSystem
{
    using UnityEngine.InputSystem.Controls;

    public class Keyboard
    {
        public static Keyboard current { get; set; }

        public KeyControl wKey { get; } = new KeyControl();
        public KeyControl aKey { get; } = new KeyControl();
        public KeyControl sKey { get; } = new KeyControl();
        public KeyControl dKey { get; } = new KeyControl();
        public KeyControl eKey { get; } = new KeyControl();
        public KeyControl qKey { get; } = new KeyControl();
        public KeyControl vKey { get; } = new KeyControl();
        public KeyControl escapeKey { get; } = new KeyControl();
        public KeyControl leftShiftKey { get; } = new KeyControl();
        public KeyControl rightShiftKey { get; } = new KeyControl();
        public KeyControl upArrowKey { get; } = new KeyControl();
        public KeyControl downArrowKey { get; } = new KeyControl();
        public KeyControl leftArrowKey { get; } = new KeyControl();
        public KeyControl rightArrowKey { get; } = new KeyControl();
    }

    public class Mouse
    {
        public static Mouse current { get; set; }

        public ButtonControl rightButton { get; } = new ButtonControl();
        public Vector2Control delta { get; } = new Vector2Control();
        public Vector2Control scroll { get; } = new Vector2Control();
    }
}

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : MonoBehaviour { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }
}
