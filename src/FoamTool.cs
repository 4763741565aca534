using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The cleanser: foam appears on each spot of the face that it is rubbed over, and onAddComplete
/// is raised once every spot has foam.
/// </summary>
public class FoamTool : MonoBehaviour
{
    /// <summary>The foam spots, hidden until rubbed.</summary>
    public Transform foams;
    public float radius = 1f;
    public UnityEvent onAddComplete = new UnityEvent();

    private bool complete;

    public UGUIDrag drager => GetComponent<UGUIDrag>();

    private void Update()
    {
        if (complete || !drager.isDragging) return;
        bool covered = true;
        foreach (Transform foam in foams)
        {
            if (Vector2.Distance(foam.position, transform.position) <= radius) foam.gameObject.SetActive(true);
            covered &= foam.gameObject.activeSelf;
        }
        if (covered)
        {
            complete = true;
            onAddComplete.Invoke();
        }
    }
}
