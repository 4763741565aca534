using UnityEngine;

/// <summary>
/// State that a tool handler keeps on the tool between calls.
/// </summary>
public class HandleTarget : MonoBehaviour
{
    public bool userBool;
}
