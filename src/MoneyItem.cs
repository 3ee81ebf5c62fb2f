/*
 * A networked money item with three modes set by network variables: a plain pickup, an NPC
 * payment, or change money. On spawn it injects the CheckoutCounter from GameLifetimeScope,
 * subscribes to the variables and applies their current values. Payment and change interactions
 * report to the counter by RPC and hide the object instead of picking it up.
 */
using UnityEngine;
using Unity.Netcode;
using TMPro;
using VContainer;
using VContainer.Unity;

public class MoneyItem : PickupableItem
{
    [Header("Visual Settings")]
    [SerializeField] private float _baseNominalValue = 10f;
    [SerializeField] private TextMeshPro _valueText;

    [Header("Network Variables")]
    public NetworkVariable<bool> IsNPCPayment = new NetworkVariable<bool>();
    public NetworkVariable<bool> IsChangeMoney = new NetworkVariable<bool>();
    public NetworkVariable<float> DynamicNominal = new NetworkVariable<float>();
    
    private CheckoutCounter _counter;
    /// <summary>
    /// A DynamicNominal of 0, its default, falls back to _baseNominalValue, so a base of 10 shows
    /// "$10", while a DynamicNominal of 25 overrides it.
    /// </summary>
    public float NominalValue =>
        DynamicNominal.Value > 0 ? DynamicNominal.Value : _baseNominalValue;
    
    public override bool CanBePickedUp 
    { 
        get 
        { 
            // Money flagged as payment or change cannot be picked up.
            return !IsNPCPayment.Value && !IsChangeMoney.Value; 
        } 
    } 

    
    [Inject]
    public void Construct(CheckoutCounter counter)
    {
        _counter = counter;
    }

    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();
        
        // Try to find CheckoutCounter via LifetimeScope
        var scope = LifetimeScope.Find<GameLifetimeScope>();
        if (scope != null)
        {
            scope.Container.Inject(this);
        }

        IsNPCPayment.OnValueChanged += OnNPCPaymentStateChanged;
        IsChangeMoney.OnValueChanged += OnChangeMoneyStateChanged;
        DynamicNominal.OnValueChanged += OnNominalChanged;

        
        // OnValueChanged fires only for later changes, so values already set at spawn, for
        // instance on a joining client, are applied here.
        if (IsNPCPayment.Value)
        {
            ApplyNPCPaymentState(true);
        }

        if (IsChangeMoney.Value)
        {
            ApplyChangeMoneyState(true);
        }
        
        UpdateVisualText(NominalValue);
    }

    public override void OnNetworkDespawn()
    {
        base.OnNetworkDespawn();

        // Unsubscribing mirrors OnNetworkSpawn so a respawned object does not register its
        // handlers twice.
        IsNPCPayment.OnValueChanged -= OnNPCPaymentStateChanged;
        IsChangeMoney.OnValueChanged -= OnChangeMoneyStateChanged;
        DynamicNominal.OnValueChanged -= OnNominalChanged;
    }

    private void OnNominalChanged(float prev, float next)
    {
        UpdateVisualText(next);
    }

    private void UpdateVisualText(float value)
    {
        if (_valueText != null)
        {
            // F0 rounds to whole units, so 12.6 shows "$13".
            _valueText.text = $"${value:F0}";
        }
    }

    private void OnNPCPaymentStateChanged(bool prev, bool next)
    {
        ApplyNPCPaymentState(next);
    }
    
    private void OnChangeMoneyStateChanged(bool prev, bool next)
    {
        ApplyChangeMoneyState(next);
    }

    private void ApplyNPCPaymentState(bool isNPCPayment)
    {
        // Payment money is frozen in place, and clearing the flag leaves the body as it is.
        if (isNPCPayment && _rigidbody != null)
        {
            _rigidbody.isKinematic = true;
            _rigidbody.linearVelocity = Vector3.zero;
            _rigidbody.angularVelocity = Vector3.zero;
        }
    }
    
    private void ApplyChangeMoneyState(bool isChange)
    {
        if (isChange)
        {
            if(_rigidbody != null)
                _rigidbody.isKinematic = true;

            // Colliders on all active children are switched on while the body stays kinematic.
            foreach (Collider collider in GetComponentsInChildren<Collider>())
            {
                collider.enabled = true;
            }
        }
    }

    public override string GetInteractionText()
    {
        if (IsNPCPayment.Value)
        {
            return $"Забрать оплату: ${NominalValue:F2}";
        }
        if (IsChangeMoney.Value)
        {
            return $"Убрать ${NominalValue:F0} обратно в кассу";
        }

        // While the item is held, the prompt is empty.
        return _isHeld.Value ? "" : $"Взять ${NominalValue:F2}";
    }

    public override void Interact(NetworkObject interactor)
    {
        Debug.Log($"Try interact with {gameObject.name}");
        if (IsNPCPayment.Value)
        {
            if (_counter != null)
            {
                // The amount and this object's id go to the server, and the object is hidden
                // locally only when a counter exists.
                _counter.ReceivePaymentServerRpc(NominalValue, NetworkObjectId);
                
                gameObject.SetActive(false);
            }

            return;
        }
        if (IsChangeMoney.Value)
        {
            if (_counter != null)
            {
                Debug.Log("IsChangeMoney");
                _counter.ReturnChangeServerRpc(NominalValue, NetworkObjectId);
                gameObject.SetActive(false);
            }
            return;
        }

        base.Interact(interactor);
    }
}
