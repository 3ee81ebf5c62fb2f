// Plain stand-in for Unity Netcode for GameObjects and Unity.Collections, not the library: a host in one
// process, where the server and the local client are the same, RPCs run in place and variables are shared.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Unity.Collections
{
    public readonly record struct FixedString32Bytes(string Value)
    {
        public static implicit operator FixedString32Bytes(string value) => new(value);
        public override string ToString() => Value ?? "";
    }
}

namespace Unity.Netcode
{
    public class ServerRpcAttribute : Attribute { public bool RequireOwnership = true; }
    public class ClientRpcAttribute : Attribute { }

    public enum NetworkVariableReadPermission { Everyone, Owner }
    public enum NetworkVariableWritePermission { Server, Owner }

    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);
        public OnValueChangedDelegate OnValueChanged;
        T _value;
        public NetworkVariable(T value = default, NetworkVariableReadPermission readPerm = default, NetworkVariableWritePermission writePerm = default) => _value = value;
        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                T previous = _value;
                _value = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }

    public interface IReaderWriter
    {
        bool IsReader { get; }
        void SerializeValue(ref int value);
    }

    public class FastBufferWriter : IReaderWriter
    {
        internal readonly MemoryStream Stream = new();
        public bool IsReader => false;
        public void SerializeValue(ref int value) => new BinaryWriter(Stream).Write(value);
        public byte[] ToArray() => Stream.ToArray();
    }

    public class FastBufferReader : IReaderWriter
    {
        readonly BinaryReader _reader;
        public FastBufferReader(byte[] data) => _reader = new BinaryReader(new MemoryStream(data));
        public bool IsReader => true;
        public void SerializeValue(ref int value) => value = _reader.ReadInt32();
    }

    public class BufferSerializer<T> where T : IReaderWriter
    {
        readonly T _readerWriter;
        public BufferSerializer(T readerWriter) => _readerWriter = readerWriter;
        public bool IsReader => _readerWriter.IsReader;
        public void SerializeValue(ref int value) => _readerWriter.SerializeValue(ref value);
    }

    public interface INetworkSerializable
    {
        void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter;
    }

    public class NetworkConfig
    {
        public GameObject PlayerPrefab;
    }

    public class NetworkClient
    {
        public NetworkObject PlayerObject { get; internal set; }
    }

    public class NetworkSpawnManager
    {
        public readonly Dictionary<ulong, NetworkObject> SpawnedObjects = new();
        internal ulong NextId = 1;
    }

    public class NetworkManager : MonoBehaviour
    {
        public NetworkConfig NetworkConfig = new();
        public static NetworkManager Singleton { get; private set; }
        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public ulong LocalClientId => 0;
        public NetworkClient LocalClient { get; } = new();
        public NetworkSpawnManager SpawnManager { get; } = new();

        private void Awake() => Singleton = this;

        public bool StartHost()
        {
            IsServer = IsClient = true;
            foreach (NetworkObject no in FindObjectsByType<NetworkObject>(FindObjectsSortMode.None)) no.Spawn();
            Instantiate(NetworkConfig.PlayerPrefab).GetComponent<NetworkObject>().SpawnAsPlayerObject(LocalClientId);
            Debug.Log("Network: host started");
            return true;
        }

        /// <summary>A client has no server to reach here: it starts and stays unconnected.</summary>
        public bool StartClient()
        {
            IsClient = true;
            Debug.Log("Network: client started, connecting...");
            return true;
        }
    }

    public class NetworkObject : MonoBehaviour
    {
        public ulong NetworkObjectId { get; private set; }
        public ulong OwnerClientId { get; private set; }
        public bool IsSpawned { get; private set; }
        public bool IsOwner => OwnerClientId == NetworkManager.Singleton.LocalClientId;

        IEnumerable<NetworkBehaviour> Behaviours() => GetComponentsInChildren<NetworkBehaviour>().Where(b => b.NetworkObject == this);

        public void Spawn(bool destroyWithScene = false) => Spawn(0);

        public void SpawnAsPlayerObject(ulong clientId, bool destroyWithScene = false)
        {
            Spawn(clientId);
            if (clientId == NetworkManager.Singleton.LocalClientId) NetworkManager.Singleton.LocalClient.PlayerObject = this;
        }

        void Spawn(ulong clientId)
        {
            if (IsSpawned) return;
            NetworkSpawnManager spawns = NetworkManager.Singleton.SpawnManager;
            NetworkObjectId = spawns.NextId++;
            OwnerClientId = clientId;
            IsSpawned = true;
            spawns.SpawnedObjects[NetworkObjectId] = this;
            foreach (NetworkBehaviour b in Behaviours()) b.OnNetworkSpawn();
        }

        public void Despawn(bool destroy = true)
        {
            if (!IsSpawned) return;
            IsSpawned = false;
            NetworkManager.Singleton.SpawnManager.SpawnedObjects.Remove(NetworkObjectId);
            foreach (NetworkBehaviour b in Behaviours()) b.OnNetworkDespawn();
            if (destroy) Destroy(gameObject);
        }

        private void OnDestroy() => Despawn(false);

        public void ChangeOwnership(ulong clientId) => OwnerClientId = clientId;
        public void RemoveOwnership() => OwnerClientId = 0;

        public bool TrySetParent(Transform parent, bool worldPositionStays = true)
        {
            transform.SetParent(parent, worldPositionStays);
            return true;
        }

        public bool TryRemoveParent(bool worldPositionStays = true) => TrySetParent(null, worldPositionStays);
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkObject NetworkObject => GetComponentInParent<NetworkObject>();
        public ulong NetworkObjectId => NetworkObject.NetworkObjectId;
        public ulong OwnerClientId => NetworkObject.OwnerClientId;
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public bool IsSpawned => NetworkObject != null && NetworkObject.IsSpawned;
        public bool IsServer => NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer;
        public bool IsOwner => IsSpawned && NetworkObject.IsOwner;
        public virtual void OnNetworkSpawn() { }
        public virtual void OnNetworkDespawn() { }
    }

    public struct NetworkBehaviourReference
    {
        readonly NetworkBehaviour _behaviour;
        public NetworkBehaviourReference(NetworkBehaviour behaviour) => _behaviour = behaviour;
        public bool TryGet<T>(out T behaviour) where T : NetworkBehaviour => (behaviour = _behaviour as T) != null;
    }
}
