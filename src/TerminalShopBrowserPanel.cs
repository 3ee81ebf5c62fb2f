using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TerminalShopBrowserPanel : MonoBehaviour
{
    [SerializeField] private Transform _rowParent;
    [SerializeField] private Button _rowPrefab;
    [SerializeField] private TMP_Text _cartText;
    [SerializeField] private Button _buyButton;
    [SerializeField] private Button _backButton;

    private ComputerTerminal _terminal;
    private readonly List<Button> _rows = new List<Button>();
    private readonly List<CartPurchaseEntry> _cart = new List<CartPurchaseEntry>();

    public void Initialize(ComputerTerminal terminal)
    {
        _terminal = terminal;
        _buyButton.onClick.AddListener(Buy);
        _backButton.onClick.AddListener(terminal.ShowDesktop);
    }

    public void Show()
    {
        foreach (Button row in _rows)
        {
            Destroy(row.gameObject);
        }

        _rows.Clear();

        IReadOnlyList<ShopCatalogSO.Section> sections = _terminal.Catalog.Sections;
        for (int s = 0; s < sections.Count; s++)
        {
            for (int p = 0; p < sections[s].Products.Count; p++)
            {
                ProductDefinitionSO product = sections[s].Products[p];
                Button row = Instantiate(_rowPrefab, _rowParent);
                row.name = $"Product{_rows.Count}";
                row.GetComponent<TMP_Text>().text = $"{sections[s].Name}: {product.ProductName} x{product.BoxQuantity} — ${product.PricePerBox:F2}";

                int sectionIndex = s;
                int productIndex = p;
                row.onClick.AddListener(() => AddToCart(sectionIndex, productIndex));
                _rows.Add(row);
            }
        }

        UpdateCartText();
    }

    private void AddToCart(int sectionIndex, int productIndex)
    {
        int index = _cart.FindIndex(e => e.SectionIndex == sectionIndex && e.ProductIndex == productIndex);
        if (index < 0)
        {
            _cart.Add(new CartPurchaseEntry { SectionIndex = sectionIndex, ProductIndex = productIndex, BoxCount = 1 });
        }
        else
        {
            CartPurchaseEntry entry = _cart[index];
            entry.BoxCount++;
            _cart[index] = entry;
        }

        UpdateCartText();
    }

    private void Buy()
    {
        _terminal.PurchaseCart(_cart.ToArray());
        _cart.Clear();
        UpdateCartText();
    }

    private void UpdateCartText()
    {
        float total = 0f;
        List<string> lines = new List<string>();
        foreach (CartPurchaseEntry entry in _cart)
        {
            _terminal.Catalog.TryGetProduct(entry.SectionIndex, entry.ProductIndex, out ProductDefinitionSO product);
            total += product.PricePerBox * entry.BoxCount;
            lines.Add($"{product.ProductName} x{entry.BoxCount}");
        }

        _cartText.text = _cart.Count == 0 ? "Корзина пуста" : $"Корзина: {string.Join(", ", lines)}; итого ${total:F2}";
    }
}
