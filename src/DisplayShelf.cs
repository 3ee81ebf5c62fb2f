/*
 * A networked shelf that holds products of a single item name on fixed spot transforms, takes them
 * from a held open box or a held product, and lets the owning player open a pricing UI. Price and
 * the remembered item name are server-written network variables, and every instance redraws the
 * label whenever either changes. A spot counts as occupied when a shelved product sits near its
 * position, so the first free spot is found by distance rather than by a stored index. Buyers read
 * the first shelved product through GetAvailableProduct, which prunes unavailable entries and
 * returns nothing while the price is unset.
 */
using System;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using VContainer;
using VContainer.Unity;

using TMPro;
public partial class DisplayShelf : NetworkBehaviour, IInteractable, IPriceable
{
    /// <summary>
    /// Array order is fill order, because GetEmptySpotIndex returns the first free spot.
    /// </summary>
    [SerializeField] private Transform[] _itemSpots;
    [SerializeField] private TextMeshPro _priceText;
    /// <summary>
    /// A product must share at least one flag with _acceptedSizes and none with _rejectedTags; for
    /// example, Small|Fish is refused even though Small is accepted.
    /// </summary>
    [SerializeField] private ProductTag _acceptedSizes = ProductTag.Small | ProductTag.Medium;
    [SerializeField] private ProductTag _rejectedTags = ProductTag.Fish;
    
    /// <summary>
    /// A value of zero or less means the price is unset: the label shows placeholder text and
    /// GetAvailableProduct returns null.
    /// </summary>
    private NetworkVariable<float> _currentPrice = new NetworkVariable<float>(0f, 
        NetworkVariableReadPermission.Everyone, 
        NetworkVariableWritePermission.Server);
        
    private NetworkVariable<FixedString32Bytes> _rememberedItemName = new NetworkVariable<FixedString32Bytes>(
        default, 
        NetworkVariableReadPermission.Everyone, 
        NetworkVariableWritePermission.Server);
        
    /// <summary>
    /// Entry 0 stands for the whole shelf in name checks, price queries and tags, which holds
    /// because CanAcceptProduct admits only products matching its ItemName.
    /// </summary>
    private List<ProductItem> _shelvedProducts = new List<ProductItem>();
    private ShelfPricingUI _shelfPricingUI;

    public float CurrentPrice => _currentPrice.Value;

    [Inject]
    public void Construct(ShelfPricingUI shelfPricingUI)
    {
        _shelfPricingUI = shelfPricingUI;
    }

    public override void OnNetworkSpawn()
    {
        // With no GameLifetimeScope found, _shelfPricingUI stays null and Interact never opens
        // pricing.
        var scope = LifetimeScope.Find<GameLifetimeScope>();
        if (scope != null)
        {
            scope.Container.Inject(this);
        }

        _currentPrice.OnValueChanged += (oldVal, newVal) => UpdatePriceUI();
        _rememberedItemName.OnValueChanged += (oldVal, newVal) => UpdatePriceUI();
        // Draws the values already synced at spawn, since the handlers only fire on later changes.
        UpdatePriceUI();
    }

    private void UpdatePriceUI()
    {
        if (_priceText == null) return;
        // For example, a price of 0 shows the placeholder, while 2.5 shows the remembered name
        // followed by $2.50.
        if (_currentPrice.Value <= 0)
        {
            _priceText.text = "The price is not set";
        }
        else
        {
            _priceText.text = $"{_rememberedItemName.Value}: ${_currentPrice.Value:F2}";
        }
    }

    public string GetInteractionText()
    {
        // Hand-specific prompts need a local player object; without one, only the shelf-state
        // prompts below apply.
        if (NetworkManager.Singleton != null && NetworkManager.Singleton.IsClient)
        {
            var localPlayerObject = NetworkManager.Singleton.LocalClient.PlayerObject;
            if (localPlayerObject != null && localPlayerObject.TryGetComponent(out PlayerInteractor interactor))
            {
                var heldBox = interactor.HeldBox;
                if (heldBox is not null)
                {
                    if (!heldBox.IsOpen)
                    {
                        return "Открыть коробку";
                    }
                    var targetItem = heldBox.PeekItem();
                    if (targetItem == null)
                    {
                        return "Коробка пуста";
                    }
                    // Only the box's next item is checked, while the prompt shows the box count.
                    return GetShelfText(targetItem, $"Из коробки ({heldBox.Count} шт.)");
                }
                
                if (interactor.HeldItem is ProductItem product)
                {
                    return GetShelfText(product, "Положить товар");
                }
            }
        }

        if (_shelvedProducts.Count > 0)
        {
            return "Изменить цену";
        }
        return "Пустая полка";
    }

    /// <summary>
    /// Checks run in order: forbidden flag, then size, then same item name as the first shelved
    /// product.
    /// </summary>
    private bool CanAcceptProduct(ProductItem product)
    {
        if ((product.SizeTags & _rejectedTags) != 0) return false;
        if ((product.SizeTags & _acceptedSizes) == 0) return false;
        if (_shelvedProducts.Count > 0 && _shelvedProducts[0].ItemName != product.ItemName) return false;
        return true;
    }

    /// <summary>
    /// Mirrors CanAcceptProduct but returns the reason as text and adds a full-shelf check, so both
    /// must change together.
    /// </summary>
    private string GetShelfText(ProductItem product, string successText)
    {
        if ((product.SizeTags & _rejectedTags) != 0) return "Нельзя разместить здесь";
        if ((product.SizeTags & _acceptedSizes) != 0)
        {
            if (_shelvedProducts.Count > 0 && _shelvedProducts[0].ItemName != product.ItemName)
            {
                return "Другой товар";
            }
            if (GetEmptySpotIndex() == -1) return "Полка заполнена";
            return successText;
        }
        return "Неподходящий размер";
    }

    /// <summary>
    /// A held box is handled first, then a held product; only when neither path returns does the
    /// pricing UI get a chance.
    /// </summary>
    public void Interact(NetworkObject interactor)
    {
        if (interactor.TryGetComponent(out PlayerInteractor interactorScript))
        {
            var heldBox = interactorScript.HeldBox;
            
            if (heldBox is not null)
            {
                if (!heldBox.IsOpen)
                {
                    heldBox.ToggleOpenServerRpc();
                    return;
                }

                var targetItem = heldBox.PeekItem();
                // These checks run locally; the box's server RPC receives a reference to this
                // shelf.
                if (targetItem == null || !CanAcceptProduct(targetItem)) return;

                heldBox.ExtractItemToShelfServerRpc(new NetworkBehaviourReference(this));
                return;
            }
            else if (interactorScript.HeldItem is ProductItem product)
            {
                if (!CanAcceptProduct(product)) return;
                
                int emptySpotIndex = GetEmptySpotIndex();
                if (emptySpotIndex != -1)
                {
                    // The animation, local prediction and hand removal happen right away on this
                    // instance alongside the RPC, without waiting for the server.
                    product.AnimateToTarget(_itemSpots[emptySpotIndex]);
                    PlaceProductServerRpc(product.NetworkObjectId, emptySpotIndex);
                    product.LocalPredictShelf(); 
                    interactorScript.RemoveHeldItem(product);
                    return;
                }
            }
        }

        // Reached with empty hands, a held non-product, or a held product when no spot is free.
        if (interactor.TryGetComponent(out PlayerController player))
        {
            // IsOwner keeps the UI on the interacting player's own instance, and an empty shelf
            // has nothing to price.
            if (player.IsOwner && _shelvedProducts.Count > 0 && _shelvedProducts[0] != null && _shelfPricingUI != null)
            {
                _shelfPricingUI.Open(this, player);
            }
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void SetPriceServerRpc(float newPrice)
    {
        // NaN, infinities and negatives are dropped; zero is allowed and makes the shelf read as
        // unset again.
        if (float.IsNaN(newPrice) || float.IsInfinity(newPrice) || newPrice < 0f) return;

        _currentPrice.Value = newPrice;
        if (_shelvedProducts.Count > 0)
        {
            // With an empty shelf the previous name is kept.
            _rememberedItemName.Value = _shelvedProducts[0].ItemName;
        }
        
        foreach (var item in _shelvedProducts)
        {
            // Each shelved product's DynamicPrice follows the shelf price.
            if (item != null) item.DynamicPrice.Value = newPrice;
        }
    }

    /// <summary>
    /// Picks the first free spot itself and does nothing when the shelf is full.
    /// </summary>
    public void PlaceProductFromBox(ulong productId)
    {
        int emptySpotIndex = GetEmptySpotIndex();
        if (emptySpotIndex == -1) return;
        PlaceProductOnSpot(productId, emptySpotIndex);
    }

    [ServerRpc(RequireOwnership = false)]
    private void PlaceProductServerRpc(ulong productId, int spotIndex)
    {
        PlaceProductOnSpot(productId, spotIndex);
    }

    [ClientRpc]
    private void PlaceProductVisualClientRpc(ulong productId, Vector3 fromPos, Quaternion fromRot)
    {
        if (!NetworkManager.Singleton.SpawnManager.SpawnedObjects.TryGetValue(productId, out var netObj)) 
            return;
        var pickupable = netObj.GetComponent<PickupableItem>();
        if (pickupable == null || pickupable.IsMotionPlaying)
            return;
        pickupable.PlayMotionFrom(fromPos, fromRot);
    }

    /// <summary>
    /// Returns -1 when every spot is occupied or none are assigned.
    /// </summary>
    private int GetEmptySpotIndex()
    {
        for (int i = 0; i < _itemSpots.Length; i++)
        {
            if (!IsSpotOccupied(_itemSpots[i])) return i;
        }
        return -1;
    }

    private bool IsSpotOccupied(Transform spot)
    {
        foreach (var item in _shelvedProducts)
        {
            // Occupancy uses a 0.05-unit distance, so a product that has not yet reached its spot
            // leaves that spot reading as free.
            if (item != null && Vector3.Distance(item.transform.position, spot.position) < 0.05f) 
                return true;
        }
        return false;
    }

    public void RemoveProduct(ProductItem item)
    {
        if (_shelvedProducts.Contains(item))
        {
            _shelvedProducts.Remove(item);
        }
    }
    
    /// <summary>
    /// These getters read entry 0 and fall back to 0 or None when the shelf is empty.
    /// </summary>
    public float GetBasePrice()
    {
        if (_shelvedProducts.Count > 0 && _shelvedProducts[0] != null)
            return _shelvedProducts[0].BasePrice;
        return 0f;
    }

    public float GetWholesalePrice()
    {
        if (_shelvedProducts.Count > 0 && _shelvedProducts[0] != null)
            return _shelvedProducts[0].WholesalePrice;
        return 0f;
    }

    public ProductTag GetTags()
    {
        if (_shelvedProducts.Count > 0 && _shelvedProducts[0] != null)
            return _shelvedProducts[0].SizeTags;
        return ProductTag.None;
    }

    public ProductItem GetAvailableProduct()
    {
        // An unpriced shelf offers nothing to buyers even when stocked.
        if (_currentPrice.Value <= 0f) return null;
        
        // Сначала чистим список от удаленных (null) или недоступных товаров
        _shelvedProducts.RemoveAll(item => item == null || !item.IsShelved || item.IsAtCheckout.Value);
        
        // After pruning, the first remaining entry is the one offered.
        if (_shelvedProducts.Count > 0)
        {
            return _shelvedProducts[0];
        }
        return null;
    }
}
