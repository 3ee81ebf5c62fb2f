/*
 * A server-side state machine stepped in Update whenever the NavMeshAgent is within
 * _arriveDistance of its destination. At the zone it takes the first available product from the
 * zone's linked shelves; at the counter it asks for checkout until the slot is free; after Leave
 * it despawns on reaching the exit. Setup must run first, since Update does nothing while _zone is
 * null. Paying has no case here and ends only when CheckoutCounter calls Leave.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;
using VContainer;

/// <summary>
/// Server-driven shopper: walks to its zone, takes a priced product off the zone's shelves, pays at
/// the counter and leaves; with nothing priced it leaves at once.
/// </summary>
[RequireComponent(typeof(NavMeshAgent))]
public class Customer : NetworkBehaviour
{
    private enum State { ToZone, ToCounter, AtCounter, Paying, Leaving }

    [SerializeField] private Transform _handPoint;
    [SerializeField] private float _arriveDistance = 0.1f;

    private NavMeshAgent _agent;
    private CheckoutCounter _counter;
    private NPCZoneVisualizer _zone;
    private Vector3 _exitPoint;
    private ProductItem _product;
    private State _state;

    [Inject]
    public void Construct(CheckoutCounter counter)
    {
        _counter = counter;
    }

    private void Awake()
    {
        _agent = GetComponent<NavMeshAgent>();
    }

    public void Setup(NPCZoneVisualizer zone, Vector3 exitPoint)
    {
        _zone = zone;
        _exitPoint = exitPoint;
        _state = State.ToZone;
        _agent.SetDestination(zone.GetObservationPoint());
    }

    private void Update()
    {
        if (!IsServer || _zone == null || _agent.remainingDistance > _arriveDistance) return;

        switch (_state)
        {
            case State.ToZone:
                TakeProduct();
                break;
            case State.ToCounter:
                // Arrival only switches state; checkout is first tried on the next frame.
                _state = State.AtCounter;
                break;
            case State.AtCounter:
                if (_counter.TryStartCheckout(this, _product))
                {
                    _state = State.Paying;
                }
                break;
            case State.Leaving:
                NetworkObject.Despawn();
                break;
        }
    }

    private void TakeProduct()
    {
        foreach (DisplayShelf shelf in _zone.LinkedShelves)
        {
            _product = shelf.GetAvailableProduct();
            if (_product == null) continue;

            // The product leaves its shelf before it is parented to the hand and set to the hand
            // point's pose.
            _product.LeaveShelf();
            _product.NetworkObject.TrySetParent(_handPoint, false);
            _product.transform.SetPositionAndRotation(_handPoint.position, _handPoint.rotation);
            _state = State.ToCounter;
            _agent.SetDestination(_counter.CustomerPoint);
            return;
        }

        // Reached when no linked shelf has a product, including a zone with no shelves.
        Debug.Log($"{name}: nothing to buy, leaving");
        Leave();
    }

    public void Leave()
    {
        _state = State.Leaving;
        _agent.SetDestination(_exitPoint);
    }
}
