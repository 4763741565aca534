using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The wash: rubbing takes away the foam it passes over, and onCleanComplete is raised when none
/// of the foam counted by RefreshTotalFoamCount is left.
/// </summary>
public class FoamCleanTool : MonoBehaviour
{
    public Transform foams;
    public float radius = 1f;
    public UnityEvent onCleanComplete = new UnityEvent();

    private int totalFoamCount;
    private int cleanedCount;

    public UGUIDrag drager => GetComponent<UGUIDrag>();

    public void RefreshTotalFoamCount()
    {
        totalFoamCount = 0;
        foreach (Transform foam in foams)
        {
            if (foam.gameObject.activeSelf) totalFoamCount++;
        }
    }

    public void ResetTool()
    {
        totalFoamCount = 0;
        cleanedCount = 0;
    }

    private void Update()
    {
        if (cleanedCount >= totalFoamCount || !drager.isDragging) return;
        foreach (Transform foam in foams)
        {
            if (foam.gameObject.activeSelf && Vector2.Distance(foam.position, transform.position) <= radius)
            {
                foam.gameObject.SetActive(false);
                cleanedCount++;
            }
        }
        if (cleanedCount >= totalFoamCount)
        {
            onCleanComplete.Invoke();
        }
    }
}
