using UnityEngine;

public class ProductDefinitionSO : ScriptableObject
{
    [SerializeField] private string _productName;
    [SerializeField] private float _pricePerBox;
    [SerializeField] private ProductItem _productPrefab;
    [SerializeField] private int _boxQuantity = 1;

    public string ProductName => _productName;
    public float PricePerBox => _pricePerBox;
    public ProductItem ProductPrefab => _productPrefab;
    public int BoxQuantity => _boxQuantity;
}
