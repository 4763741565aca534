using UnityEngine;

/// <summary>
/// A tool's state: whether it can be touched, whether a click (not a drag) uses it, and whether
/// it is done.
/// </summary>
public class UIToolCompleteCheck : MonoBehaviour
{
    public bool touchEnable;
    public bool clickTool;
    public bool Complete;

    public void SetTouchEnable(bool enable)
    {
        touchEnable = enable;
    }
}
