using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopCatalogSO : ScriptableObject
{
    [Serializable]
    public class Section
    {
        public string Name;
        public List<ProductDefinitionSO> Products = new List<ProductDefinitionSO>();
    }

    [SerializeField] private List<Section> _sections = new List<Section>();

    public IReadOnlyList<Section> Sections => _sections;

    public bool TryGetProduct(int sectionIndex, int productIndex, out ProductDefinitionSO product)
    {
        product = null;
        if (sectionIndex < 0 || sectionIndex >= _sections.Count) return false;

        List<ProductDefinitionSO> products = _sections[sectionIndex].Products;
        if (productIndex < 0 || productIndex >= products.Count) return false;

        product = products[productIndex];
        return product != null;
    }
}
