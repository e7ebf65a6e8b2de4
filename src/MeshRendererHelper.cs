/*
 * Copies a sorting layer and order onto the MeshRenderer, in play mode and in edit mode. This
 * happens only in Awake, so later field edits take effect only when Awake runs again.
 */
using UnityEngine;

[RequireComponent (typeof(MeshRenderer))]
[ExecuteInEditMode]
public class MeshRendererHelper : MonoBehaviour
{
    public SortingLayer SortingLayer;
    public int SortingOrder;
    private MeshRenderer _meshRenderer;

    protected void Awake ()
    {
        _meshRenderer = GetComponent<MeshRenderer> ();
        _meshRenderer.sortingLayerName = SortingLayer.ToString ();
        _meshRenderer.sortingOrder = SortingOrder;
    }
}
