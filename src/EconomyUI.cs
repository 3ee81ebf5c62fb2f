/*
 * Shows the store balance as dollar text with two decimals. Initialize subscribes to the Money
 * variable and draws the current value at once, and OnDestroy removes that subscription.
 */
using UnityEngine;
using TMPro;

public class EconomyUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _balanceText;
    private StoreEconomy _storeEconomy;

    public void Initialize(StoreEconomy storeEconomy)
    {
        _storeEconomy = storeEconomy;
        _storeEconomy.Money.OnValueChanged += OnMoneyChanged;
        UpdateUI(_storeEconomy.Money.Value);
    }

    private void OnDestroy()
    {
        // Skips unsubscribing if Initialize never ran.
        if (_storeEconomy != null)
        {
            _storeEconomy.Money.OnValueChanged -= OnMoneyChanged;
        }
    }

    private void OnMoneyChanged(float previousValue, float newValue)
    {
        UpdateUI(newValue);
    }

    private void UpdateUI(float amount)
    {
        if (_balanceText != null)
        {
            _balanceText.text = $"${amount:F2}";
        }
    }
}
