using UnityEngine;

/// <summary>
/// Shows one frame of its children at a time.
/// </summary>
public class DisplaySpriteFrames : MonoBehaviour
{
    public int displayIndex
    {
        get
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeSelf) return i;
            }
            return -1;
        }
        set
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(i == value);
            }
        }
    }
}
