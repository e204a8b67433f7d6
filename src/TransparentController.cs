using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tints an object's renderers (the children of renderersParent, else rend and its children) and
/// puts their own colours back.
/// </summary>
public class TransparentController : MonoBehaviour
{
    public Renderer rend;
    public GameObject renderersParent;

    private readonly Dictionary<Material, Color> originalColors = new Dictionary<Material, Color>();

    public void SetTransparent(Color color)
    {
        foreach (Renderer renderer in GetRenderers())
        {
            Material material = renderer.material;
            // The first tint records the colour to restore; later tints keep that record.
            if (!originalColors.ContainsKey(material)) originalColors[material] = material.color;
            material.color = color;
        }
    }

    public void SetOriginal()
    {
        foreach (KeyValuePair<Material, Color> pair in originalColors)
        {
            if (pair.Key != null) pair.Key.color = pair.Value;
        }
        originalColors.Clear();
    }

    private Renderer[] GetRenderers()
    {
        if (renderersParent != null) return renderersParent.GetComponentsInChildren<Renderer>();
        if (rend != null) return rend.GetComponentsInChildren<Renderer>();
        return GetComponentsInChildren<Renderer>();
    }
}
