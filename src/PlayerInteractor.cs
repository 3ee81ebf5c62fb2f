/*
 * Drives the owning player's hands. Each frame it raycasts from the camera, keeps the first
 * interactable whose text is not empty, outlines it and publishes it to the shared
 * InteractionState. E interacts, holding the attack button charges a throw that release carries
 * out, and the second action builds a held blueprint. Only the owner gets injected dependencies
 * and input, so Update and the handlers run on that instance alone. The held item is tracked in
 * _heldItem through SetHeldItem and RemoveHeldItem.
 */
using Unity.Netcode;
using UniRx;
using UnityEngine;
using VContainer;

[RequireComponent(typeof(PlayerController))]
public class PlayerInteractor : NetworkBehaviour
{
    [SerializeField] private Transform _camera;
    [SerializeField] private Transform _holdPoint;
    [SerializeField] private float _interactDistance = 3f;
    [SerializeField] private float _maxThrowForce = 12f;
    [SerializeField] private float _fullChargeTime = 1f;
    [SerializeField] private float _buildDistance = 2f;
    [SerializeField] private Vector3 _buildHalfExtents = new Vector3(0.5f, 0.5f, 0.5f);

    private InteractionState _interactionState;
    private NavMeshManager _navMeshManager;
    private PlayerController _controller;
    private InputSystem_Actions _inputActions;
    private PickupableItem _heldItem;
    private IInteractable _current;
    private string _currentText;
    private bool _isCharging;
    private float _charge;

    public Transform HoldPoint => _holdPoint;
    public PickupableItem HeldItem => _heldItem;
    public BoxItem HeldBox => _heldItem as BoxItem;

    [Inject]
    public void Construct(InteractionState interactionState, NavMeshManager navMeshManager)
    {
        _interactionState = interactionState;
        _navMeshManager = navMeshManager;
    }

    public override void OnNetworkSpawn()
    {
        // The controller is fetched on every instance, before the owner check.
        _controller = GetComponent<PlayerController>();

        if (!IsOwner) return;

        GameLifetimeScope scope = FindFirstObjectByType<GameLifetimeScope>();
        if (scope != null)
        {
            scope.Container.Inject(this);
        }

        _inputActions = new InputSystem_Actions();
        _inputActions.Player.Enable();
        _inputActions.Player.Interact.performed += _ => OnInteract();
        // Charging starts only with an item in hand outside UI mode.
        _inputActions.Player.Attack.started += _ => _isCharging = _heldItem != null && !_controller.IsUIMode;
        _inputActions.Player.Attack.canceled += _ => OnThrowReleased();
        _inputActions.Player.SecondAction.performed += _ => OnSecondAction();

        // While a blueprint is held the zone markers show and the second action offers to build.
        _interactionState.HeldBlueprint
            .Subscribe(blueprint =>
            {
                foreach (NPCZoneVisualizer zone in FindObjectsByType<NPCZoneVisualizer>(FindObjectsSortMode.None))
                {
                    zone.ToggleVisibility(blueprint != null);
                }

                _interactionState.SetSecondActionText(blueprint != null ? "Построить" : "");
            })
            .AddTo(this);
    }

    public void SetHeldItem(PickupableItem item)
    {
        _heldItem = item;
    }

    public void RemoveHeldItem(PickupableItem item)
    {
        // Only the matching item is cleared, so removing a different item leaves the hand as it
        // is.
        if (_heldItem == item)
        {
            _heldItem = null;
        }
    }

    private void Update()
    {
        if (_inputActions == null) return;

        if (_controller.IsUIMode)
        {
            // UI mode drops the aim and its outline.
            SetCurrent(null, null);
            return;
        }

        if (_isCharging)
        {
            _charge += Time.deltaTime;
            // Progress is charge over the full charge time, clamped to 1: half a second with the
            // default 1 second gives 0.5.
            _interactionState.SetThrowProgress(Mathf.Clamp01(_charge / _fullChargeTime));
        }

        IInteractable target = null;
        if (Physics.Raycast(_camera.position, _camera.forward, out RaycastHit hit, _interactDistance))
        {
            target = hit.collider.GetComponentInParent<IInteractable>();
        }

        string text = target?.GetInteractionText();
        // An empty text discards the target, so the aim and the prompt clear together.
        if (string.IsNullOrEmpty(text))
        {
            target = null;
            text = null;
        }

        SetCurrent(target, text);
    }

    /// <summary>
    /// Publishes the aimed interactable again whenever it or its text changes, and moves the outline
    /// to it.
    /// </summary>
    private void SetCurrent(IInteractable target, string text)
    {
        // Nothing is published while neither the target nor its text changes.
        if (target == _current && text == _currentText) return;

        if (target != _current)
        {
            SetHighlight(_current, false);
            SetHighlight(target, true);
        }

        _current = target;
        _currentText = text;
        // Setting null and then the target publishes again even when only the text changed.
        _interactionState.SetInteractable(null);
        _interactionState.SetInteractable(target);
    }

    private static void SetHighlight(IInteractable interactable, bool active)
    {
        // The Unity null check skips a destroyed component.
        if (interactable is Component component && component != null)
        {
            component.GetComponent<IHighlightable>()?.SetHighlight(active);
        }
    }

    private void OnInteract()
    {
        // A destroyed target, or no target at all, does nothing.
        if (_controller.IsUIMode || _current == null || (_current is Component component && component == null)) return;

        // A full hand picks nothing else up.
        if (_heldItem != null && _current is PickupableItem { CanBePickedUp: true }) return;

        _current.Interact(NetworkObject);
    }

    private void OnThrowReleased()
    {
        if (!_isCharging) return;

        // Force scales with progress: a half charge gives 12 × 0.5 = 6 at the default maximum.
        float progress = Mathf.Clamp01(_charge / _fullChargeTime);
        _isCharging = false;
        _charge = 0f;
        _interactionState.SetThrowProgress(0f);

        // If the item left the hand during the charge, release only resets the charge.
        if (_heldItem == null) return;

        PickupableItem item = _heldItem;
        _heldItem = null;
        item.Throw(_camera.forward, _maxThrowForce * progress);
        item.LocalPredictDrop();
    }

    private void OnSecondAction()
    {
        BlueprintItem blueprint = _interactionState.HeldBlueprint.Value;
        if (_controller.IsUIMode || blueprint == null) return;

        Vector3 forward = _camera.forward;
        // Flattening forward puts the build spot on the ground plane, _buildDistance ahead of the
        // player, 2 by default.
        forward.y = 0f;
        Quaternion rotation = Quaternion.LookRotation(forward);
        Vector3 position = transform.position + forward.normalized * _buildDistance;

        // Something on the obstacle layer where the furniture would stand blocks the build.
        if (Physics.CheckBox(position + Vector3.up * _buildHalfExtents.y, _buildHalfExtents, rotation, blueprint.ObstacleLayer)) return;

        // Reached only when the check box, lifted by its half height so it stands on the floor at
        // position, hits nothing.
        blueprint.TryBuild(position, rotation);

        // Only a server instance rebuilds the NavMesh here.
        if (IsServer)
        {
            _navMeshManager.RebuildNavMesh();
        }
    }

    private void OnDestroy()
    {
        _inputActions?.Player.Disable();
        _inputActions?.Dispose();
    }
}
