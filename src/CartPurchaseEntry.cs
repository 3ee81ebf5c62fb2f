/*
 * Network-serializable cart line naming a catalog section, a product within it and how many boxes
 * to buy.
 */
using Unity.Netcode;

public struct CartPurchaseEntry : INetworkSerializable
{
    public int SectionIndex;
    public int ProductIndex;
    public int BoxCount;

    public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
    {
        serializer.SerializeValue(ref SectionIndex);
        serializer.SerializeValue(ref ProductIndex);
        serializer.SerializeValue(ref BoxCount);
    }
}
