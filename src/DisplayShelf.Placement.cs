using Unity.Netcode;
using UnityEngine;

public partial class DisplayShelf
{
    /// <summary>
    /// Server: sets the product on the spot, lists it at the shelf's price, and lets every client see
    /// it glide there from where it was.
    /// </summary>
    private void PlaceProductOnSpot(ulong productId, int spotIndex)
    {
        if (spotIndex < 0 || spotIndex >= _itemSpots.Length) return;
        if (!NetworkManager.Singleton.SpawnManager.SpawnedObjects.TryGetValue(productId, out NetworkObject netObj)) return;
        if (!netObj.TryGetComponent(out ProductItem product) || _shelvedProducts.Contains(product)) return;

        Vector3 fromPos = product.transform.position;
        Quaternion fromRot = product.transform.rotation;

        product.PlaceServer(_itemSpots[spotIndex].position, _itemSpots[spotIndex].rotation, this);
        _shelvedProducts.Add(product);
        product.DynamicPrice.Value = _currentPrice.Value;

        PlaceProductVisualClientRpc(productId, fromPos, fromRot);
    }
}
