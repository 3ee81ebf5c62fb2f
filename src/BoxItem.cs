/*
 * A networked box of one product type. The server holds the count and the open flag, and an open
 * box with stock moves one product at a time onto a shelf, counting down only when the shelf took
 * it.
 */
using Unity.Netcode;
using UnityEngine;

public class BoxItem : PickupableItem
{
    [Header("BoxItem")]
    [SerializeField] private ProductItem _productPrefab;

    private NetworkVariable<int> _count = new NetworkVariable<int>();
    private NetworkVariable<bool> _isOpen = new NetworkVariable<bool>();

    public bool IsOpen => _isOpen.Value;
    public int Count => _count.Value;

    public void InitializeBox(ProductItem productPrefab, int quantity)
    {
        _productPrefab = productPrefab;
        _count.Value = quantity;
    }

    public ProductItem PeekItem()
    {
        // Returns the prefab itself as a preview, not a spawned item, and null once the box is
        // empty.
        return _count.Value > 0 ? _productPrefab : null;
    }

    [ServerRpc(RequireOwnership = false)]
    public void ToggleOpenServerRpc()
    {
        _isOpen.Value = !_isOpen.Value;
    }

    [ServerRpc(RequireOwnership = false)]
    public void ExtractItemToShelfServerRpc(NetworkBehaviourReference shelfReference)
    {
        // A closed or empty box, or a shelf reference that does not resolve, ends the request
        // before anything spawns.
        if (!_isOpen.Value || _count.Value <= 0 || !shelfReference.TryGet(out DisplayShelf shelf)) return;

        ProductItem product = Instantiate(_productPrefab, transform.position, transform.rotation);
        product.NetworkObject.Spawn();
        shelf.PlaceProductFromBox(product.NetworkObjectId);

        // A full shelf takes nothing: the product goes back into the box.
        if (!product.IsShelved)
        {
            product.NetworkObject.Despawn();
            return;
        }

        _count.Value--;
    }
}
