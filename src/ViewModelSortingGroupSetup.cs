/*
 * Gives every Renderer under this object one sorting layer name and order. When useSortingGroup is
 * on, it also sets them on a SortingGroup on this object. Awake applies them at runtime, and
 * OnValidate reapplies them in edit mode whenever inspector values change. Both calls are gated by
 * applyOnStart, and the context menu can run Apply at any time.
 */
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Applies a consistent sorting layer/order to all renderers under this object (e.g., Arms viewmodel).
/// Useful to ensure the viewmodel stays in front of world sprites and renders above world content.
/// </summary>
[DisallowMultipleComponent]
public class ViewModelSortingGroupSetup : MonoBehaviour
{
    [Header("Sorting")]
    [Tooltip("Sorting Layer name to apply to all renderers under this object (create it in Project Settings > Tags and Layers).")]
    public string sortingLayerName = "ViewModel";

    [Tooltip("Sorting Order to apply (higher draws later within the same sorting layer).")]
    public int sortingOrder = 100;

    [Tooltip("If enabled, adds/uses a SortingGroup on this GameObject.")]
    public bool useSortingGroup = true;

    [Tooltip("Apply automatically on Start.")]
    public bool applyOnStart = true;

    [Tooltip("Include inactive children when applying.")]
    public bool includeInactive = true;

    private void Awake()
    {
        if (applyOnStart)
        {
            Apply();
        }
    }

    private void OnValidate()
    {
        if (!Application.isPlaying && applyOnStart)
        {
            Apply();
        }
    }

    [ContextMenu("Apply Sorting")]
    public void Apply()
    {
        if (useSortingGroup)
        {
            // An existing SortingGroup is reused, so repeated Apply calls add only one. Turning
            // useSortingGroup off later does not remove it.
            var group = GetComponent<SortingGroup>();
            if (group == null)
            {
                group = gameObject.AddComponent<SortingGroup>();
            }

            group.sortingLayerName = sortingLayerName;
            group.sortingOrder = sortingOrder;
        }

        // The search also includes renderers on this GameObject itself.
        var renderers = GetComponentsInChildren<Renderer>(includeInactive);
        for (int i = 0; i < renderers.Length; i++)
        {
            var r = renderers[i];
            if (r == null) continue;

            r.sortingLayerName = sortingLayerName;
            r.sortingOrder = sortingOrder;
        }
    }
}
