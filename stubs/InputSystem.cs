// Plain stand-in for the Unity Input System, not the library: actions bound to one control path each,
// and a device side that the host drives (press, release, set a value).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        internal static readonly List<InputAction> All = new();
        readonly string _binding;
        object _value;
        bool _enabled;

        public struct CallbackContext { }
        public event Action<CallbackContext> started, performed, canceled;

        public InputAction(string name = null, string binding = null)
        {
            _binding = binding;
            All.Add(this);
        }

        public void Enable() => _enabled = true;
        public void Disable() => _enabled = false;
        public void Dispose() => All.Remove(this);
        public TValue ReadValue<TValue>() where TValue : struct => _enabled && _value is TValue v ? v : default;

        /// <summary>The device side: a control changes and every enabled action bound to it reacts.</summary>
        public static void Set(string binding, object value)
        {
            foreach (InputAction action in All.Where(a => a._binding == binding).ToList())
            {
                bool wasActive = action._value != null;
                action._value = value;
                if (!action._enabled) continue;
                if (value == null) { if (wasActive) action.canceled?.Invoke(default); }
                else
                {
                    if (!wasActive) action.started?.Invoke(default);
                    action.performed?.Invoke(default);
                }
            }
        }
    }
}
