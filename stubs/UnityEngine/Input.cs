// Stand-in for the Unity engine (UnityEngine, UnityEngine.InputSystem): not the engine, draws nothing; keys and the host's mouse.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        Mouse0 = 323,
        Mouse1 = 324
    }
}

namespace UnityEngine.InputSystem
{
    using UnityEngine.InputSystem.Controls;

    public class Mouse
    {
        // STAND-IN ONLY as settable: null while there is no mouse; the host sets it.
        public static Mouse current { get; set; }

        public ButtonControl leftButton { get; } = new ButtonControl();
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        public bool isPressed { get; private set; }

        // STAND-IN ONLY: the host holds the button down (true) or lets it go (false).
        public void Press(bool pressed)
        {
            isPressed = pressed;
        }
    }
}
