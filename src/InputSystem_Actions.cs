using UnityEngine.InputSystem;

/// <summary>
/// The input actions asset's class, as the Input System generates it: the Player map.
/// </summary>
public class InputSystem_Actions
{
    public PlayerActions Player { get; } = new PlayerActions();

    /// <summary>Releases the actions and their handlers, as destroying the generated asset does.</summary>
    public void Dispose()
    {
        foreach (InputAction action in Player.All) action.Dispose();
    }

    public class PlayerActions
    {
        public InputAction Move { get; } = new InputAction("Move", "<Keyboard>/wasd");
        public InputAction Look { get; } = new InputAction("Look", "<Mouse>/delta");
        public InputAction Interact { get; } = new InputAction("Interact", "<Keyboard>/e");
        public InputAction Attack { get; } = new InputAction("Attack", "<Mouse>/leftButton");
        public InputAction SecondAction { get; } = new InputAction("SecondAction", "<Mouse>/rightButton");
        public InputAction DebugMenu { get; } = new InputAction("DebugMenu", "<Keyboard>/f1");

        internal InputAction[] All => new[] { Move, Look, Interact, Attack, SecondAction, DebugMenu };

        public void Enable()
        {
            foreach (InputAction action in All) action.Enable();
        }

        public void Disable()
        {
            foreach (InputAction action in All) action.Disable();
        }
    }
}
