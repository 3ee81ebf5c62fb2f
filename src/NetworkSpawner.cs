/*
 * Instantiates a network prefab through the container so its dependencies get injected, then
 * spawns it on the network and returns the instance.
 */
using Unity.Netcode;
using UnityEngine;
using VContainer;
using VContainer.Unity;

public class NetworkSpawner : INetworkSpawner
{
    private readonly IObjectResolver _resolver;

    public NetworkSpawner(IObjectResolver resolver)
    {
        _resolver = resolver;
    }

    public NetworkObject SpawnInteractable(NetworkObject prefab, Vector3 position, Quaternion rotation)
    {
        var instance = _resolver.Instantiate(prefab, position, rotation);
        
        instance.Spawn();
      
        return instance;
    }
}
