/*
 * First-person movement and look for the owning player; only the owner creates input actions, so
 * Update does nothing on other instances. Each frame it moves along the body's right and forward
 * axes, turns yaw on the body and pitch on the camera root. UI mode stops both and frees the
 * cursor.
 */
using Unity.Netcode;
using UnityEngine;

public class PlayerController : NetworkBehaviour
{
    [SerializeField] private Transform _cameraRoot;
    [SerializeField] private float _moveSpeed = 3f;
    [SerializeField] private float _lookSensitivity = 0.1f;

    private InputSystem_Actions _inputActions;
    private float _yaw;
    private float _pitch;
    private bool _isUIMode;

    public bool IsUIMode => _isUIMode;

    public override void OnNetworkSpawn()
    {
        if (!IsOwner) return;

        _inputActions = new InputSystem_Actions();
        _inputActions.Player.Enable();
        // Yaw starts from the spawn facing, so the first Update does not snap the body to 0.
        _yaw = YawOf(transform.forward);
        SetUIMode(false);
    }

    private static float YawOf(Vector3 forward)
    {
        return Mathf.Rad2Deg * System.MathF.Atan2(forward.x, forward.z);
    }

    private void Update()
    {
        if (_inputActions == null || _isUIMode) return;

        Vector2 move = _inputActions.Player.Move.ReadValue<Vector2>();
        // Move x strafes and y goes forward: (0, 1) at the default speed of 3 covers 3 units a
        // second.
        transform.position += (transform.right * move.x + transform.forward * move.y) * (_moveSpeed * Time.deltaTime);

        Vector2 look = _inputActions.Player.Look.ReadValue<Vector2>();
        _yaw += look.x * _lookSensitivity;
        // Moving the mouse up lowers pitch, and pitch stays within ±80 degrees.
        _pitch = Mathf.Clamp(_pitch - look.y * _lookSensitivity, -80f, 80f);
        transform.rotation = Quaternion.Euler(0f, _yaw, 0f);
        _cameraRoot.localRotation = Quaternion.Euler(_pitch, 0f, 0f);
    }

    /// <summary>
    /// In UI mode the cursor is free and the player neither moves, looks nor interacts.
    /// </summary>
    public void SetUIMode(bool isUIMode)
    {
        _isUIMode = isUIMode;
        Cursor.lockState = isUIMode ? CursorLockMode.None : CursorLockMode.Locked;
        Cursor.visible = isUIMode;
    }

    public void EnterComputerMode(ComputerTerminal terminal, Transform standPoint)
    {
        transform.position = standPoint.position;
        // The player is placed and turned to the stand point with the camera level, then released
        // into UI mode.
        _yaw = YawOf(standPoint.forward);
        _pitch = 0f;
        transform.rotation = Quaternion.Euler(0f, _yaw, 0f);
        _cameraRoot.localRotation = Quaternion.identity;
        SetUIMode(true);
    }

    public void ExitComputerMode()
    {
        SetUIMode(false);
    }

    private void OnDestroy()
    {
        _inputActions?.Player.Disable();
        _inputActions?.Dispose();
    }
}
