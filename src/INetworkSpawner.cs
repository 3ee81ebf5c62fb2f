/*
 * Spawns a prefab's NetworkObject at a pose and returns the spawned instance.
 */
using Unity.Netcode;
using UnityEngine;

public interface INetworkSpawner
{
    NetworkObject SpawnInteractable(NetworkObject prefab, Vector3 position, Quaternion rotation);
}
