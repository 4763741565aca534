using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A button that dips in scale when touched and raises onTouchDown.
/// </summary>
public class UITouchScale : MonoBehaviour, IPointerDownHandler
{
    public UnityEvent onTouchDown = new UnityEvent();

    private Vector3 baseScale;

    private void Awake()
    {
        baseScale = transform.localScale;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        transform.DOKill();
        transform.localScale = baseScale;
        transform.DOScale(baseScale * 0.9f, 0.1f).SetLoops(2, LoopType.Yoyo);
        onTouchDown.Invoke();
    }
}
