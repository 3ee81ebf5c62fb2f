using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The renderer feature that outlines highlighted renderers; the outline pass itself belongs to the
/// render pipeline, and only the shared set of renderers lives here.
/// </summary>
public class OutlineRendererFeature
{
    public static readonly List<Renderer> HighlightedRenderers = new List<Renderer>();
}
