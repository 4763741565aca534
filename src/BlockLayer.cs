using System.Collections;
using UnityEngine;

/// <summary>
/// Full-screen layers of the interface that take every touch while they are shown.
/// </summary>
public static class BlockLayer
{
    private static GameObject current;

    public static void Show(string layerName)
    {
        current = GamePageManager.gamePageInstance.baseGameUIController.transform.Find(layerName).gameObject;
        current.SetActive(true);
    }

    public static void Remove(float delay = 0f)
    {
        GamePageManager.gamePageInstance.StartCoroutine(RemoveLayer(current, delay));
    }

    private static IEnumerator RemoveLayer(GameObject layer, float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        layer.SetActive(false);
    }
}
