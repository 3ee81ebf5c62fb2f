using Unity.Netcode;
using UnityEngine;

public class StoreEconomy : NetworkBehaviour
{
    [SerializeField] private float _startingMoney = 100f;

    public NetworkVariable<float> Money = new NetworkVariable<float>();

    public override void OnNetworkSpawn()
    {
        if (IsServer)
        {
            Money.Value = _startingMoney;
        }
    }

    public void AddMoney(float amount)
    {
        Money.Value += amount;
    }

    public void DeductMoney(float amount)
    {
        Money.Value -= amount;
    }
}
