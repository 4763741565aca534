using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A touchable sprite or image: a pointer down raises onDown while touch is enabled.
/// </summary>
public class SpriteTouch : MonoBehaviour, IPointerDownHandler
{
    public bool touchEnable = true;
    public UnityEvent onDown = new UnityEvent();

    public void OnPointerDown(PointerEventData eventData)
    {
        if (touchEnable) onDown.Invoke();
    }
}
