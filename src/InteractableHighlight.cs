/*
 * Adds or removes this object's child renderers in the shared
 * OutlineRendererFeature.HighlightedRenderers list, which the outline feature reads, and disabling
 * the object takes them out again.
 */
using UnityEngine;

public class InteractableHighlight : MonoBehaviour, IHighlightable
{
    private Renderer[] _renderers;

    private void Awake()
    {
        _renderers = GetComponentsInChildren<Renderer>();
    }

    public void SetHighlight(bool active)
    {
        foreach (var rend in _renderers)
        {
            if (active)
            {
                // The Contains check keeps each renderer in the list at most once when
                // SetHighlight(true) is called repeatedly.
                if (!OutlineRendererFeature.HighlightedRenderers.Contains(rend))
                    OutlineRendererFeature.HighlightedRenderers.Add(rend);
            }
            else
            {
                OutlineRendererFeature.HighlightedRenderers.Remove(rend);
            }
        }
    }
    
    private void OnDisable()
    {
        SetHighlight(false);
    }
}
