/*
 * Makes a pickup blueprint that the owner can turn into a furniture object. Once held, TryBuild
 * sends a server RPC that spawns the furniture prefab at the given position and rotation, then
 * despawns the blueprint. Dependencies are injected at network spawn from the first
 * GameLifetimeScope found. While held, the blueprint sets itself as the shared InteractionState's
 * HeldBlueprint. On drop, throw or despawn it clears that entry, but only when the entry still
 * refers to this object.
 */
using Unity.Netcode;
using UnityEngine;
using VContainer;

public class BlueprintItem : PickupableItem
{
    [Header("BlueprintItem")]
    [SerializeField]
    private NetworkObject _furniturePrefab;

    [SerializeField]
    private LayerMask _obstacleLayer;

    private INetworkSpawner _spawner;
    private InteractionState _interactionState;

    public NetworkObject FurniturePrefab => _furniturePrefab;
    public LayerMask ObstacleLayer => _obstacleLayer;

    [Inject]
    public void Construct(INetworkSpawner spawner, InteractionState interactionState)
    {
        _spawner = spawner;
        _interactionState = interactionState;
    }

    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();

        // If no scope is found, Construct never runs and _spawner and _interactionState stay null.
        GameLifetimeScope scope = FindFirstObjectByType<GameLifetimeScope>();

        if (scope != null)
        {
            scope.Container.Inject(this);
        }
    }

    public override void OnNetworkDespawn()
    {
        base.OnNetworkDespawn();

        // The comparison with this keeps the code from clearing a different blueprint that is now
        // held.
        if (_interactionState != null && _interactionState.HeldBlueprint.Value == this)
        {
            _interactionState.SetHeldBlueprint(null);
        }

        if (_currentInteractor != null)
        {
            _currentInteractor.RemoveHeldItem(this);
        }
    }

    public override string GetInteractionText()
    {
        // A prompt is shown only while the item is free. The empty string means no prompt while
        // held.
        if (!_isHeld.Value)
        {
            return "Взять чертеж";
        }

        return "";
    }

    protected override void ApplyHeldState(bool isHeld)
    {
        base.ApplyHeldState(isHeld);

        if (isHeld)
        {
            _interactionState?.SetHeldBlueprint(this);
        }
        else
        {
            if (_interactionState != null && _interactionState.HeldBlueprint.Value == this)
            {
                _interactionState.SetHeldBlueprint(null);
            }
        }
    }

    public override void Throw(Vector3 direction, float force)
    {
        // Only the owner that holds this blueprint clears the shared state, and it does so before
        // the base throw runs.
        if (IsOwner && _isHeld.Value && _interactionState != null
            && _interactionState.HeldBlueprint.Value == this)
        {
            _interactionState.SetHeldBlueprint(null);
        }

        base.Throw(direction, force);
    }

    public void TryBuild(Vector3 position, Quaternion rotation)
    {
        // This client-side check mirrors the RPC's RequireOwnership, so callers that aren't the
        // owner or don't hold the item send nothing.
        if (IsOwner && _isHeld.Value)
        {
            BuildServerRpc(position, rotation);
        }
    }

    [ServerRpc(RequireOwnership = true)]
    private void BuildServerRpc(Vector3 position, Quaternion rotation)
    {
        _spawner.SpawnInteractable(_furniturePrefab, position, rotation);
        // Passing true destroys the blueprint, so each blueprint is used once. OnNetworkDespawn
        // then clears the held references.
        NetworkObject.Despawn(true);
    }
}
