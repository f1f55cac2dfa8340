/*
 * Replaces the materials of every SpriteRenderer on this object and its children with
 * highlightMaterial, and later puts the saved originals back. A flag makes repeated Highlight or
 * Restore calls do nothing.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

public class Highlighter : MonoBehaviour {

    public Material highlightMaterial;

    private Dictionary<SpriteRenderer, Material[]> originals;

    private bool highlighted;

    // Use this for initialization
    [UsedImplicitly]
    private void Start() {
        originals = new Dictionary<SpriteRenderer, Material[]>();
    }

    public void Highlight() {
        if (highlighted) {
            return;
        }
        highlighted = true;
        SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer r in renderers) {
            // Only the renderers found at Highlight time are recorded, so Restore touches exactly
            // those and then empties the map for the next round.
            originals.Add(r, r.materials);
            r.material = highlightMaterial;
        }
    }

    public void Restore() {
        if (!highlighted) {
            return;
        }
        highlighted = false;
        foreach (KeyValuePair<SpriteRenderer, Material[]> original in originals) {
            original.Key.materials = original.Value;
        }
        originals.Clear();
    }

}
