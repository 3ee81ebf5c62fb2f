/*
 * The server runs one checkout slot. TryStartCheckout fills it and spawns a bill priced at the
 * product's dynamic price; ReceivePaymentServerRpc credits the money, despawns the product and
 * sends the customer away, clearing the slot. ReturnChangeServerRpc only credits and removes the
 * money, leaving the slot as it is.
 */
using Unity.Netcode;
using UnityEngine;
using VContainer;

/// <summary>
/// Serves one customer at a time: the product goes onto the counter and a payment bill appears for
/// a player to take.
/// </summary>
public class CheckoutCounter : NetworkBehaviour
{
    [SerializeField] private Transform _customerPoint;
    [SerializeField] private Transform _productPoint;
    [SerializeField] private Transform _moneyPoint;
    [SerializeField] private MoneyItem _moneyPrefab;

    private StoreEconomy _storeEconomy;
    private INetworkSpawner _spawner;
    private Customer _currentCustomer;
    private ProductItem _currentProduct;

    public Vector3 CustomerPoint => _customerPoint.position;

    [Inject]
    public void Construct(StoreEconomy storeEconomy, INetworkSpawner spawner)
    {
        _storeEconomy = storeEconomy;
        _spawner = spawner;
    }

    public bool TryStartCheckout(Customer customer, ProductItem product)
    {
        // While the slot is busy this refuses, and a waiting Customer asks again on each frame at
        // the counter.
        if (_currentCustomer != null) return false;

        _currentCustomer = customer;
        _currentProduct = product;
        product.PlaceServer(_productPoint.position, _productPoint.rotation);
        product.IsAtCheckout.Value = true;

        NetworkObject bill = _spawner.SpawnInteractable(_moneyPrefab.NetworkObject, _moneyPoint.position, _moneyPoint.rotation);
        MoneyItem payment = bill.GetComponent<MoneyItem>();
        payment.IsNPCPayment.Value = true;
        // The bill carries the product's current price, so a product at 4.5 yields a bill of 4.5.
        payment.DynamicNominal.Value = product.DynamicPrice.Value;
        return true;
    }

    [ServerRpc(RequireOwnership = false)]
    public void ReceivePaymentServerRpc(float amount, ulong moneyId)
    {
        _storeEconomy.AddMoney(amount);
        DespawnMoney(moneyId);

        if (_currentProduct != null)
        {
            _currentProduct.NetworkObject.Despawn();
        }

        if (_currentCustomer != null)
        {
            _currentCustomer.Leave();
        }

        // Clearing both frees the slot for the next TryStartCheckout.
        _currentProduct = null;
        _currentCustomer = null;
    }

    [ServerRpc(RequireOwnership = false)]
    public void ReturnChangeServerRpc(float amount, ulong moneyId)
    {
        _storeEconomy.AddMoney(amount);
        DespawnMoney(moneyId);
    }

    private void DespawnMoney(ulong moneyId)
    {
        // An id no longer spawned despawns nothing.
        if (NetworkManager.Singleton.SpawnManager.SpawnedObjects.TryGetValue(moneyId, out NetworkObject money))
        {
            money.Despawn();
        }
    }
}
