using Unity.Netcode;
using UnityEngine;

public class ProductItem : PickupableItem
{
    [Header("ProductItem")]
    [SerializeField] private ProductTag _sizeTags = ProductTag.Small;
    [SerializeField] private float _basePrice;
    [SerializeField] private float _wholesalePrice;

    public NetworkVariable<float> DynamicPrice = new NetworkVariable<float>();
    public NetworkVariable<bool> IsAtCheckout = new NetworkVariable<bool>();

    private NetworkVariable<bool> _isShelved = new NetworkVariable<bool>();
    private DisplayShelf _shelf;

    public ProductTag SizeTags => _sizeTags;
    public float BasePrice => _basePrice;
    public float WholesalePrice => _wholesalePrice;
    public bool IsShelved => _isShelved.Value;

    public void LocalPredictShelf()
    {
        _currentInteractor = null;
        if (_rigidbody != null)
            _rigidbody.isKinematic = true;
    }

    /// <summary>
    /// Server: takes the product out of any hand and sets it down, frozen, at the given pose; with a
    /// shelf it is listed there.
    /// </summary>
    public void PlaceServer(Vector3 position, Quaternion rotation, DisplayShelf shelf = null)
    {
        _isHeld.Value = false;
        _currentInteractor = null;
        NetworkObject.RemoveOwnership();
        NetworkObject.TryRemoveParent(false);
        transform.SetPositionAndRotation(position, rotation);
        if (_rigidbody != null)
            _rigidbody.isKinematic = true;

        _shelf = shelf;
        _isShelved.Value = shelf != null;
    }

    /// <summary>
    /// Server: a product taken off its shelf, by a player or a customer, leaves it.
    /// </summary>
    public void LeaveShelf()
    {
        if (_shelf != null)
            _shelf.RemoveProduct(this);

        _shelf = null;
        _isShelved.Value = false;
    }

    protected override void OnServerPickup()
    {
        LeaveShelf();
    }
}
