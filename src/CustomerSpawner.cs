/*
 * On the server, spawns a customer every _spawnInterval seconds while fewer than _maxCustomers are
 * alive, sends each to a random zone and gives it the spawn point as its exit.
 */
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using VContainer;

public class CustomerSpawner : NetworkBehaviour
{
    [SerializeField] private Customer _customerPrefab;
    [SerializeField] private Transform _spawnPoint;
    [SerializeField] private NPCZoneVisualizer[] _zones;
    [SerializeField] private float _spawnInterval = 10f;
    [SerializeField] private int _maxCustomers = 3;

    private readonly List<Customer> _customers = new List<Customer>();
    private INetworkSpawner _spawner;
    private float _timer;

    [Inject]
    public void Construct(INetworkSpawner spawner)
    {
        _spawner = spawner;
    }

    public override void OnNetworkSpawn()
    {
        GameLifetimeScope scope = FindFirstObjectByType<GameLifetimeScope>();
        if (scope != null)
        {
            scope.Container.Inject(this);
        }
    }

    private void Update()
    {
        if (!IsServer || _spawner == null || _zones.Length == 0) return;

        // Despawned customers compare equal to null under Unity's object equality, so they drop
        // out and free room.
        _customers.RemoveAll(customer => customer == null);
        _timer += Time.deltaTime;
        // The timer keeps growing while the store is full, so a new customer spawns on the first
        // frame a place frees up.
        if (_timer < _spawnInterval || _customers.Count >= _maxCustomers) return;

        _timer = 0f;
        NetworkObject spawned = _spawner.SpawnInteractable(_customerPrefab.NetworkObject, _spawnPoint.position, _spawnPoint.rotation);
        Customer customer = spawned.GetComponent<Customer>();
        // The integer Random.Range excludes its upper bound: with 3 zones it picks 0, 1 or 2.
        customer.Setup(_zones[Random.Range(0, _zones.Length)], _spawnPoint.position);
        _customers.Add(customer);
    }
}
