using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A tool's targets and events. The targets are the colliders named in targetNames under the root
/// given to SetUp. Dragged over one, a Move tool stops and raises onHover once; a Rub tool raises
/// onHover every frame it stays there. A click on a click tool raises onClick.
/// </summary>
public class CollisionTriggerTool : MonoBehaviour, IPointerClickHandler, IEndDragHandler
{
    public enum ToolType
    {
        Move,
        Rub
    }

    public ToolType toolType = ToolType.Move;
    public string[] targetNames = new string[0];
    /// <summary>Loops while a Rub tool is on its target.</summary>
    public string rubSound;
    public UnityEvent<CollisionTriggerTool> onHover = new UnityEvent<CollisionTriggerTool>();
    public UnityEvent<CollisionTriggerTool> onClick = new UnityEvent<CollisionTriggerTool>();
    /// <summary>Raised when a Rub tool is let go, and when the last target is removed.</summary>
    public UnityEvent onToolEnd = new UnityEvent();

    [NonSerialized] public Collider2D currentCollider;

    private readonly List<Collider2D> targets = new List<Collider2D>();
    private bool rubbing;

    public UGUIDrag drager => GetComponent<UGUIDrag>();

    public void SetUp(Transform root)
    {
        targets.Clear();
        targets.AddRange(root.GetComponentsInChildren<Collider2D>(true).Where(c => targetNames.Contains(c.name)));
    }

    private void Update()
    {
        Collider2D target = drager.isDragging ? targets.FirstOrDefault(t => t.OverlapPoint(transform.position)) : null;
        if (target == null)
        {
            rubbing = false;
            return;
        }
        currentCollider = target;
        if (toolType == ToolType.Move)
        {
            SetDragEnable(false);
        }
        else if (!rubbing)
        {
            rubbing = true;
            if (!string.IsNullOrEmpty(rubSound)) AudioManager.Instance.PlayMusic(rubSound, 1f, true, false);
        }
        onHover.Invoke(this);
    }

    public void SetDragEnable(bool enable)
    {
        drager.dragEnable = enable;
        if (!enable) drager.StopDrag();
    }

    /// <summary>Lets go of the current target; destroy removes it for good.</summary>
    public void RemoveCurrentCollider(Action callBack, bool destroy = false)
    {
        Collider2D removed = currentCollider;
        currentCollider = null;
        if (destroy)
        {
            targets.Remove(removed);
            Destroy(removed);
        }
        callBack();
        if (destroy && targets.Count == 0)
        {
            EndTool();
        }
    }

    public void StopSounds()
    {
        if (!string.IsNullOrEmpty(rubSound)) AudioManager.Instance.StopMusicByPath(rubSound);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        var check = GetComponent<UIToolCompleteCheck>();
        if (check.touchEnable && check.clickTool) onClick.Invoke(this);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (toolType == ToolType.Rub) EndTool();
    }

    private void EndTool()
    {
        rubbing = false;
        StopSounds();
        onToolEnd.Invoke();
    }
}
