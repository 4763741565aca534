using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drags a tool with the pointer while the tool can be touched; BackPosition sends it home.
/// </summary>
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public bool dragEnable = true;

    /// <summary>Raised each time the tool is back home.</summary>
    public event Action<UGUIDrag> OnTweenOverAction;
    /// <summary>Raised the next time the tool is back home, then cleared.</summary>
    public event Action<UGUIDrag> OnTweenOverActionOnce;

    public bool isDragging { get; private set; }

    private Vector3 homePosition;
    private UIToolCompleteCheck check;

    private void Awake()
    {
        homePosition = transform.localPosition;
        check = GetComponent<UIToolCompleteCheck>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDragging = dragEnable && check.touchEnable && !check.clickTool;
        if (isDragging) transform.DOKill();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (isDragging) transform.position = Camera.main.ScreenToWorldPoint(eventData.position);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (isDragging) BackPosition();
    }

    public void StopDrag()
    {
        isDragging = false;
    }

    public void BackPosition()
    {
        isDragging = false;
        transform.DOKill();
        transform.DOLocalMove(homePosition, 0.3f).OnComplete(() =>
        {
            if (OnTweenOverAction != null) OnTweenOverAction(this);
            Action<UGUIDrag> once = OnTweenOverActionOnce;
            OnTweenOverActionOnce = null;
            if (once != null) once(this);
        });
    }
}
