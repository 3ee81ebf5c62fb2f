using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShelfPricingUI : MonoBehaviour
{
    [SerializeField] private GameObject _container;
    [SerializeField] private TMP_Text _basePriceText;
    [SerializeField] private TMP_Text _wholesalePriceText;
    [SerializeField] private TMP_InputField _priceInput;
    [SerializeField] private Button _confirmButton;
    [SerializeField] private Button _cancelButton;

    private IPriceable _shelf;
    private PlayerController _player;

    private void Awake()
    {
        _confirmButton.onClick.AddListener(Confirm);
        _cancelButton.onClick.AddListener(Cancel);
        _container.SetActive(false);
    }

    public void Open(IPriceable shelf, PlayerController player)
    {
        _shelf = shelf;
        _player = player;

        _basePriceText.text = $"Базовая цена: ${shelf.GetBasePrice():F2}";
        _wholesalePriceText.text = $"Оптовая цена: ${shelf.GetWholesalePrice():F2}";
        _priceInput.text = shelf.CurrentPrice > 0f ? shelf.CurrentPrice.ToString("F2", CultureInfo.InvariantCulture) : "";

        _container.SetActive(true);
        _player.SetUIMode(true);
    }

    public void Confirm()
    {
        if (_shelf == null) return;
        if (!float.TryParse(_priceInput.text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out float price)) return;

        _shelf.SetPriceServerRpc(price);
        Cancel();
    }

    public void Cancel()
    {
        _container.SetActive(false);
        _shelf = null;

        if (_player != null)
        {
            _player.SetUIMode(false);
            _player = null;
        }
    }
}
