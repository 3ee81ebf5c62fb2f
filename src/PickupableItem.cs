/*
 * Handles a physics object that players pick up and throw over the network. A client's Interact
 * asks the server for the pickup. The server validates the interactor, sets the replicated held
 * flag and gives ownership to that client. It then broadcasts a ClientRpc that parents the item to
 * the interactor's hold point and plays a motion from its old pose. On each peer the held flag's
 * change callback switches colliders and the kinematic state. For a throw, the owner applies the
 * impulse at once; the server clears the flag, drops ownership, unparents the item and relays the
 * impulse to the other clients.
 */
using Unity.Netcode;
using UnityEngine;
using MoreMountains.Feedbacks;

[RequireComponent(typeof(Rigidbody))]
public class PickupableItem : NetworkBehaviour, IInteractable
{
    [Header("PickupableItem")]
    [SerializeField] protected string _itemName = "Товар";
    
    [SerializeField] protected ItemMotion _itemMotion;

    [Header("Feedbacks")]
    [SerializeField] protected MMF_Player _pickFeedback;
    [SerializeField] protected MMF_Player _throwFeedback;

    protected Rigidbody _rigidbody;
    
    /// <summary>
    /// Only the server writes this flag; every peer reacts to it through OnHeldStateChanged.
    /// </summary>
    protected NetworkVariable<bool> _isHeld = new NetworkVariable<bool>(false);
    
    /// <summary>
    /// Set on each client by PickupClientRpc and cleared by LocalPredictDrop.
    /// </summary>
    protected PlayerInteractor _currentInteractor;

    public string ItemName => _itemName;
    public virtual bool CanBePickedUp => true;

    public bool IsMotionPlaying => _itemMotion != null && _itemMotion.IsPlaying;

    protected virtual void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
    }

    public override void OnNetworkSpawn()
    {
        _isHeld.OnValueChanged += OnHeldStateChanged;
        
        // The change callback only reports later changes, so an item that is already held when
        // this peer spawns gets its held state applied here directly.
        if (_isHeld.Value)
            ApplyHeldState(true);
    }
    
    public override void OnNetworkDespawn()
    {
        _isHeld.OnValueChanged -= OnHeldStateChanged;
    }

    public virtual string GetInteractionText()
    {
        return _isHeld.Value ? "" : $"Взять {_itemName}";
    }
    
    public virtual void Interact(NetworkObject interactor)
    {
        // This is only a client-side early exit; PickupServerRpc repeats both checks on the
        // server.
        if (CanBePickedUp && !_isHeld.Value)
            PickupServerRpc(interactor.OwnerClientId, interactor.NetworkObjectId);
    }

    [ServerRpc(RequireOwnership = false)]
    protected virtual void PickupServerRpc(ulong clientId, ulong interactorId)
    {
        if (!CanBePickedUp || _isHeld.Value)
            return;

        // The id must name a spawned object that the requesting client owns and that has a
        // PlayerInteractor; otherwise the request is ignored.
        if (!NetworkManager.Singleton.SpawnManager.SpawnedObjects.TryGetValue(interactorId, out var interactorObj)
            || interactorObj.OwnerClientId != clientId
            || !interactorObj.TryGetComponent<PlayerInteractor>(out _))
            return;

        _isHeld.Value = true;
        // Ownership moves to the picker so that client can later call ThrowServerRpc, which
        // requires ownership.
        NetworkObject.ChangeOwnership(clientId);
        OnServerPickup();
        PickupClientRpc(interactorId);
    }

    /// <summary>
    /// A server-side entry that skips the CanBePickedUp, held and interactor checks and then runs
    /// the same steps as PickupServerRpc.
    /// </summary>
    public void ForcePickupServer(ulong clientId, ulong interactorId)
    {
        _isHeld.Value = true;
        NetworkObject.ChangeOwnership(clientId);
        OnServerPickup();
        PickupClientRpc(interactorId);
    }

    protected virtual void OnServerPickup() { }

    [ClientRpc]
    protected virtual void PickupClientRpc(ulong interactorId)
    {
        if (NetworkManager.Singleton.SpawnManager.SpawnedObjects.TryGetValue(interactorId, out var interactorObj))
        {
            if (interactorObj.TryGetComponent<PlayerInteractor>(out var interactor))
            {
                _currentInteractor = interactor;
                interactor.SetHeldItem(this);
                
                // The motion transform's world pose is captured before reparenting, so the motion
                // can start where the item was last seen.
                var currentWorldPos = _itemMotion != null ? _itemMotion.transform.position : Vector3.zero;
                var currentWorldRot = _itemMotion != null ? _itemMotion.transform.rotation : Quaternion.identity;
                
                // With false, the local values are kept rather than the world pose, and the next
                // two lines snap the item exactly onto HoldPoint.
                NetworkObject.TrySetParent(interactor.HoldPoint, false);
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.identity;
                
                _itemMotion?.Play(currentWorldPos, currentWorldRot);
                _pickFeedback?.PlayFeedbacks();
            }
        }
    }

    public void LocalPredictDrop()
    {
        // Detaches locally without waiting for the server's unparent to arrive.
        _itemMotion?.Cancel();
        _currentInteractor = null;
        
        transform.SetParent(null);
    }

    public void AnimateToTarget(Transform target)
    {
        // Without a motion component, nothing moves, not even the reparent.
        if (_itemMotion == null) return;

        Vector3 fromPos = _itemMotion.transform.position;
        Quaternion fromRot = _itemMotion.transform.rotation;
        
        // The root jumps to the target at once, and the motion then eases the visual in from its
        // previous world pose.
        transform.SetParent(null);
        transform.position = target.position;
        transform.rotation = target.rotation;
        
        _itemMotion.Play(fromPos, fromRot);
    }
    
    public void PlayMotionFrom(Vector3 fromPos, Quaternion fromRot)
    {
        _itemMotion?.Play(fromPos, fromRot);
    }

    public virtual void Throw(Vector3 direction, float force)
    {
        // The owner applies the impulse locally right away instead of waiting for the round trip;
        // ThrowClientRpc skips the thrower so the force is not added twice.
        if (IsOwner)
        {
            _itemMotion?.Cancel();
            ThrowServerRpc(direction, force);
            
            if (_rigidbody != null)
            {
                _rigidbody.isKinematic = false;
                _rigidbody.AddForce(direction * force, ForceMode.Impulse);
            }
        }
    }

    [ServerRpc(RequireOwnership = true)]
    protected virtual void ThrowServerRpc(Vector3 direction, float force)
    {
        _isHeld.Value = false;
        // Read before RemoveOwnership, which returns ownership to the server and changes
        // OwnerClientId.
        ulong throwerId = OwnerClientId;
        NetworkObject.RemoveOwnership();
        // Passing true keeps the item's world position when it leaves the hold point.
        NetworkObject.TryRemoveParent(true); 
        ThrowClientRpc(direction, force, throwerId);
    }

    [ClientRpc]
    protected virtual void ThrowClientRpc(Vector3 direction, float force, ulong throwerId)
    {
        _throwFeedback?.PlayFeedbacks();
        
        if (NetworkManager.LocalClientId != throwerId && _rigidbody != null)
        {
            _rigidbody.isKinematic = false;
            _rigidbody.AddForce(direction * force, ForceMode.Impulse);
        }
    }

    private void OnHeldStateChanged(bool oldVal, bool newVal)
    {
        ApplyHeldState(newVal);
    }

    protected virtual void ApplyHeldState(bool isHeld)
    {
        // While the item is held, every collider in its hierarchy is off and the body is
        // kinematic, so physics cannot push it off the hold point; releasing it restores both.
        foreach (var col in GetComponentsInChildren<Collider>())
            col.enabled = !isHeld;
            
        if (_rigidbody != null)
            _rigidbody.isKinematic = isHeld;
    }
}
