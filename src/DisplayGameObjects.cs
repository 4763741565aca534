using UnityEngine;

/// <summary>
/// Helpers for objects that stand as one choice among their siblings.
/// </summary>
public static class DisplayGameObjects
{
    public static int GetIndexInParent(this GameObject go)
    {
        return go.transform.GetSiblingIndex();
    }
}
