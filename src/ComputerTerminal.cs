/*
 * Runs a shared in-game computer that one player at a time uses to buy product boxes. Interacting
 * asks the server to claim the replicated occupied flag. The server then tells only the requesting
 * client to open the UI, switch to the terminal camera and put its player in computer mode.
 * Leaving undoes this locally and asks the server to clear the flag. Cart purchases are priced and
 * charged on the server, which then spawns the boxes in a row at the delivery point.
 */
using Unity.Netcode;
using UnityEngine;
using Unity.Cinemachine;
using VContainer;

public class ComputerTerminal : NetworkBehaviour, IInteractable
{
    [SerializeField] private BoxItem _boxPrefab;

    [Header("Components")]
    [SerializeField] private Transform _standPoint;
    [SerializeField] private Transform _deliveryPoint;
    [SerializeField] private GameObject _uiCanvas;
    [SerializeField] private ShopCatalogSO _catalog;
    [SerializeField] private CinemachineCamera _terminalCamera;

    [Header("Panels")]
    [SerializeField] private TerminalDesktopPanel _desktopPanel;
    [SerializeField] private TerminalShopBrowserPanel _shopBrowserPanel;

    [Header("Settings")]
    [SerializeField] private float _boxSpawnOffset = 0.35f;

    private StoreEconomy _storeEconomy;

    public ShopCatalogSO Catalog => _catalog;

    /// <summary>
    /// With the default permissions only the server writes this value, and clients read it to pick
    /// the prompt text and to decide whether to send a request.
    /// </summary>
    private NetworkVariable<bool> _isOccupied = new NetworkVariable<bool>(false);

    [Inject]
    public void Construct(StoreEconomy storeEconomy)
    {
        _storeEconomy = storeEconomy;
    }

    public override void OnNetworkSpawn()
    {
        _uiCanvas.SetActive(false);
        if (_terminalCamera != null)
        {
            _terminalCamera.gameObject.SetActive(false);
        }

        // StoreEconomy is injected through the first GameLifetimeScope found in the scene, and the
        // panels receive this terminal so they can call back into it.
        GameLifetimeScope scope = FindFirstObjectByType<GameLifetimeScope>();
        if (scope != null)
        {
            scope.Container.Inject(this);
        }

        if (_desktopPanel != null)
        {
            _desktopPanel.Initialize(this);
        }

        if (_shopBrowserPanel != null)
        {
            _shopBrowserPanel.Initialize(this);
        }
    }

    public string GetInteractionText()
    {
        return _isOccupied.Value ? "Компьютер занят" : "Работать за ПК";
    }

    public void Interact(NetworkObject interactor)
    {
        // This client-side check only avoids pointless requests; the server repeats it before
        // claiming.
        if (!_isOccupied.Value)
        {
            RequestUseServerRpc(interactor.OwnerClientId);
        }
    }

    [ServerRpc(RequireOwnership = false)]
    private void RequestUseServerRpc(ulong clientId)
    {
        // Rechecked on the server so that when two clients request at once, only the first claims
        // the terminal and the later request is dropped without a reply.
        if (_isOccupied.Value) return;

        _isOccupied.Value = true;
        UseComputerClientRpc(clientId);
    }

    [ClientRpc]
    private void UseComputerClientRpc(ulong clientId)
    {
        // The ClientRpc reaches every client, so this id filter makes only the requester enter
        // computer mode.
        if (NetworkManager.Singleton.LocalClientId == clientId)
        {
            LocalEnterComputer();
        }
    }

    private void LocalEnterComputer()
    {
        _uiCanvas.SetActive(true);
        ShowDesktop();
        if (_terminalCamera != null)
        {
            // A higher Cinemachine priority lets this camera take over from lower-priority cameras
            // while it is active.
            _terminalCamera.Priority = 20;
            _terminalCamera.gameObject.SetActive(true);
        }
        NetworkManager.Singleton.LocalClient.PlayerObject.GetComponent<PlayerController>().EnterComputerMode(this, _standPoint);
    }

    /// <summary>
    /// Hides the local view and exits computer mode before asking the server to free the terminal.
    /// </summary>
    public void LocalLeaveComputer()
    {
        _uiCanvas.SetActive(false);
        if (_terminalCamera != null)
        {
            _terminalCamera.gameObject.SetActive(false);
        }

        NetworkObject playerObject = NetworkManager.Singleton.LocalClient.PlayerObject;
        if (playerObject != null)
        {
            PlayerController pc = playerObject.GetComponent<PlayerController>();
            if (pc != null)
            {
                pc.ExitComputerMode();
            }
        }

        LeaveComputerServerRpc();
    }

    [ServerRpc(RequireOwnership = false)]
    private void LeaveComputerServerRpc()
    {
        _isOccupied.Value = false;
    }

    public void ShowDesktop()
    {
        if (_desktopPanel != null) _desktopPanel.gameObject.SetActive(true);
        if (_shopBrowserPanel != null) _shopBrowserPanel.gameObject.SetActive(false);
    }

    public void ShowShopBrowser()
    {
        if (_desktopPanel != null) _desktopPanel.gameObject.SetActive(false);
        if (_shopBrowserPanel != null)
        {
            _shopBrowserPanel.gameObject.SetActive(true);
            _shopBrowserPanel.Show();
        }
    }

    public void PurchaseCart(CartPurchaseEntry[] entries)
    {
        // Empty or null carts never reach the server.
        if (entries == null || entries.Length == 0) return;
        PurchaseCartServerRpc(entries);
    }

    [ServerRpc(RequireOwnership = false)]
    private void PurchaseCartServerRpc(CartPurchaseEntry[] entries)
    {
        if (_catalog == null || _boxPrefab == null) return;

        // Entries that do not resolve to a product add nothing, and negative counts clamp to zero;
        // e.g. price 2.5 with BoxCount 4 adds 10, while BoxCount -3 adds 0.
        double totalCost = 0d;
        for (int i = 0; i < entries.Length; i++)
        {
            if (_catalog.TryGetProduct(entries[i].SectionIndex, entries[i].ProductIndex, out ProductDefinitionSO product))
            {
                totalCost += (double)product.PricePerBox * Mathf.Max(0, entries[i].BoxCount);
            }
        }

        // The total must fit in a float before the cast for DeductMoney; an unaffordable cart is
        // rejected whole, with no partial purchase.
        if (double.IsNaN(totalCost) || double.IsInfinity(totalCost) || totalCost > float.MaxValue) return;
        if (_storeEconomy.Money.Value < totalCost) return;
        _storeEconomy.DeductMoney((float)totalCost);

        // The index is shared across all entries, so boxes of different products keep extending
        // the same row.
        int spawnIndex = 0;
        for (int i = 0; i < entries.Length; i++)
        {
            if (!_catalog.TryGetProduct(entries[i].SectionIndex, entries[i].ProductIndex, out ProductDefinitionSO product)) continue;
            if (product.ProductPrefab == null) continue;

            int amount = Mathf.Max(0, entries[i].BoxCount);
            for (int j = 0; j < amount; j++)
            {
                SpawnBox(product, spawnIndex);
                spawnIndex++;
            }
        }
    }

    private void SpawnBox(ProductDefinitionSO product, int spawnIndex)
    {
        // Boxes line up along the delivery point's right axis; spawnIndex 3 with the 0.35 default
        // lands 1.05 units from the point.
        Vector3 offset = _deliveryPoint.right * (spawnIndex * _boxSpawnOffset);
        Vector3 spawnPosition = _deliveryPoint.position + offset;

        // Products with BoxQuantity of 1 or less spawn as the loose product; otherwise a box is
        // filled with BoxQuantity copies before it is network-spawned.
        if (product.BoxQuantity <= 1)
        {
            GameObject loose = Instantiate(product.ProductPrefab.gameObject, spawnPosition, _deliveryPoint.rotation);
            loose.GetComponent<NetworkObject>().Spawn();
        }
        else
        {
            GameObject boxGo = Instantiate(_boxPrefab.gameObject, spawnPosition, _deliveryPoint.rotation);
            BoxItem box = boxGo.GetComponent<BoxItem>();
            box.InitializeBox(product.ProductPrefab, product.BoxQuantity);
            boxGo.GetComponent<NetworkObject>().Spawn();
        }
    }
}
