// Stand-in for InControl (InputManager, InputDevice, InputControl): one device that reads the
// keyboard through UnityEngine.Input. Left arrow = d-pad left, right arrow = d-pad right,
// Escape = Back; every other control is never pressed.
using UnityEngine;

namespace InControl
{
    public enum InputControlType { Back, Action2 }

    public static class InputManager
    {
        static readonly InputDevice s_device = new InputDevice();

        /// <summary>Never null.</summary>
        public static InputDevice ActiveDevice { get { return s_device; } }
    }

    public class InputDevice
    {
        static readonly InputControl s_unbound = new InputControl(null);
        readonly InputControl m_back = new InputControl(KeyCode.Escape);

        public InputControl DPadLeft { get; } = new InputControl(KeyCode.LeftArrow);
        public InputControl DPadRight { get; } = new InputControl(KeyCode.RightArrow);
        public InputControl LeftBumper { get { return s_unbound; } }
        public InputControl RightBumper { get { return s_unbound; } }
        public InputControl LeftTrigger { get { return s_unbound; } }
        public InputControl RightTrigger { get { return s_unbound; } }
        public InputControl LeftStickLeft { get { return s_unbound; } }
        public InputControl LeftStickRight { get { return s_unbound; } }
        public InputControl RightStickLeft { get { return s_unbound; } }
        public InputControl RightStickRight { get { return s_unbound; } }

        /// <summary>Never null; unbound controls are never pressed.</summary>
        public InputControl GetControl(InputControlType type)
        {
            return type == InputControlType.Back ? m_back : s_unbound;
        }
    }

    public class InputControl
    {
        readonly KeyCode? m_key;

        internal InputControl(KeyCode? key)
        {
            m_key = key;
        }

        /// <summary>Held state.</summary>
        public bool IsPressed { get { return m_key.HasValue && Input.GetKey(m_key.Value); } }

        /// <summary>True only on the frame the control goes down.</summary>
        public bool WasPressed { get { return m_key.HasValue && Input.GetKeyDown(m_key.Value); } }

        public static implicit operator bool(InputControl control)
        {
            return (object)control != null && control.IsPressed;
        }
    }
}
