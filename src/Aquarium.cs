/*
 * Lets a player release a held fish into the tank, feed the stored fish with held food, or,
 * empty-handed, open a camera view of the tank. The client drops the held item at once; the server
 * then acts on it by network id through RPCs. The stored list is filled only in server RPCs and is
 * ticked by the server in Update, which swims the fish and feeds those that reach the centre while
 * eating. Fish leave only through TakeFishServerRpc, which hands one by index to a player.
 */
using System.Collections.Generic;
using Unity.Cinemachine;
using Unity.Netcode;
using UnityEngine;
using VContainer;

public class Aquarium : NetworkBehaviour, IInteractable
{
    [SerializeField] private Collider _swimArea;
    [SerializeField] private CinemachineCamera _aquariumCamera;
    [SerializeField] private float _eatDistance = 0.2f;

    private readonly List<FishItem> _storedFish = new List<FishItem>();
    private AquariumViewUI _aquariumViewUI;

    [Inject]
    public void Construct(AquariumViewUI aquariumViewUI)
    {
        _aquariumViewUI = aquariumViewUI;
    }

    public override void OnNetworkSpawn()
    {
        // Dependencies come from the scene's GameLifetimeScope when one is found; without it
        // _aquariumViewUI stays null.
        GameLifetimeScope scope = FindFirstObjectByType<GameLifetimeScope>();
        if (scope != null)
        {
            scope.Container.Inject(this);
        }
    }

    public List<FishItem> GetStoredFish()
    {
        return _storedFish;
    }

    private PickupableItem LocalHeldItem()
    {
        NetworkObject player = NetworkManager.Singleton.LocalClient.PlayerObject;
        return player != null && player.TryGetComponent(out PlayerInteractor interactor) ? interactor.HeldItem : null;
    }

    public string GetInteractionText()
    {
        PickupableItem held = LocalHeldItem();
        if (held is FishItem) return "Выпустить рыбку";
        if (held is FishFood) return "Покормить рыбок";
        // Any other held item gives an empty text, which PlayerInteractor treats as nothing to aim
        // at.
        return held == null ? "Смотреть аквариум" : "";
    }

    public void Interact(NetworkObject interactor)
    {
        PlayerInteractor playerInteractor = interactor.GetComponent<PlayerInteractor>();
        PickupableItem held = playerInteractor.HeldItem;

        if (held is FishItem || held is FishFood)
        {
            // The hand is emptied locally before the server acts on the item.
            playerInteractor.RemoveHeldItem(held);
            held.LocalPredictDrop();

            if (held is FishItem)
                ReleaseFishServerRpc(held.NetworkObjectId);
            else
                FeedServerRpc(held.NetworkObjectId);
            return;
        }

        // Only the owning player's instance opens the view.
        if (held == null && interactor.IsOwner)
        {
            _aquariumViewUI.Open(this, interactor.GetComponent<PlayerController>(), _aquariumCamera);
        }
    }

    [ServerRpc(RequireOwnership = false)]
    private void ReleaseFishServerRpc(ulong fishId)
    {
        // Ids that are not spawned, are not fish, or belong to a fish already stored are ignored,
        // so a repeated request adds nothing twice.
        if (!NetworkManager.Singleton.SpawnManager.SpawnedObjects.TryGetValue(fishId, out NetworkObject netObj)
            || !netObj.TryGetComponent(out FishItem fish) || _storedFish.Contains(fish)) return;

        fish.PlaceServer(_swimArea.bounds.center, transform.rotation);

        // Fish in the water are taken out through the aquarium view, not aimed at.
        foreach (Collider collider in fish.GetComponentsInChildren<Collider>())
        {
            collider.enabled = false;
        }

        _storedFish.Add(fish);
        fish.FishBehaviour.Activate(this, fish.gameObject);
    }

    [ServerRpc(RequireOwnership = false)]
    private void FeedServerRpc(ulong foodId)
    {
        if (!NetworkManager.Singleton.SpawnManager.SpawnedObjects.TryGetValue(foodId, out NetworkObject food)) return;

        // The food is used up even when no fish is stored; each fish then tries to eat at the swim
        // area's centre.
        food.Despawn();
        foreach (FishItem fish in _storedFish)
        {
            fish.FishBehaviour.TryEat(_swimArea.bounds.center);
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void TakeFishServerRpc(int index, ulong clientId, ulong playerId)
    {
        // An index outside the list, such as 2 when two fish remain, is ignored.
        if (index < 0 || index >= _storedFish.Count) return;

        FishItem fish = _storedFish[index];
        // Removing shifts every later fish down one index.
        _storedFish.RemoveAt(index);
        fish.FishBehaviour.Deactivate();
        fish.ForcePickupServer(clientId, playerId);
    }

    private void Update()
    {
        if (!IsServer) return;

        Bounds bounds = _swimArea.bounds;
        foreach (FishItem fish in _storedFish)
        {
            fish.FishBehaviour.TickSwim(Time.deltaTime, bounds);

            // A fish that is eating and comes within _eatDistance of the centre, 0.2 by default,
            // is fed.
            if (fish.FishBehaviour.Eating && Vector3.Distance(fish.transform.position, bounds.center) < _eatDistance)
            {
                fish.FishBehaviour.Feed();
            }
        }
    }
}
