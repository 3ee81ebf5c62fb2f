/// <summary>
/// Item with current, base and wholesale prices, changed through a server RPC.
/// </summary>
public interface IPriceable
{
    float CurrentPrice { get; }
    float GetBasePrice();
    float GetWholesalePrice();
    void SetPriceServerRpc(float newPrice);
}
