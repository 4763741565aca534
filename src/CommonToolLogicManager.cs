using System;
using Bone2D;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// What the tools of every level share: moving onto the target, swapping one tool for the next,
/// fading a slot, and rubbing a slot in or out. A tool is complete once its handling is done.
/// </summary>
public class CommonToolLogicManager
{
    public static readonly CommonToolLogicManager Instance = new CommonToolLogicManager();

    /// <summary>Alpha that one frame of rubbing adds or takes.</summary>
    private const float RubStep = 0.02f;

    /// <summary>After delay the tool moves onto its current target, plus offset, then calls back.</summary>
    public void HandleMoveToTarget(CollisionTriggerTool tool, Action callBack, float delay = 0f, Vector3 offset = default)
    {
        Vector3 position = tool.currentCollider.transform.position + offset;
        tool.transform.DOKill();
        tool.transform.DOMove(position, 0.3f).SetDelay(delay).OnComplete(() =>
        {
            callBack();
            tool.GetComponent<UIToolCompleteCheck>().Complete = true;
        });
    }

    /// <summary>The first tool shrinks away, then the second grows in and can be used.</summary>
    public void HandleScaleTool(Transform first, Transform second)
    {
        first.GetComponent<UIToolCompleteCheck>().SetTouchEnable(false);
        first.DOScale(0f, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            second.DOScale(1f, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                second.GetComponent<UIToolCompleteCheck>().SetTouchEnable(true);
            });
        });
    }

    public void HandleSlotAlphaChange(Slot slot, Color color, float duration, Action callBack = null)
    {
        DOTween.To(() => slot.color, c => slot.color = c, color, duration).OnComplete(() =>
        {
            callBack?.Invoke();
        });
    }

    /// <summary>Rubbing shows the target's slot step by step; once it is whole, the callback runs.</summary>
    public void HandleDisplaySlot(CollisionTriggerTool tool, Action callBack)
    {
        HandleRubSlot(tool, callBack, RubStep);
    }

    /// <summary>Rubbing fades the target's slot away step by step; once it is gone, the callback runs.</summary>
    public void HandleEraseSlot(CollisionTriggerTool tool, Action callBack)
    {
        HandleRubSlot(tool, callBack, -RubStep);
    }

    private void HandleRubSlot(CollisionTriggerTool tool, Action callBack, float step)
    {
        Transform target = tool.currentCollider.transform;
        Slot slot = target.parent.GetComponent<Slot>();
        Color color = slot.color;
        color.a = Mathf.Clamp01(color.a + step);
        slot.color = color;

        float progress = step > 0 ? color.a : 1 - color.a;
        string key = tool.name + target.name;
        Messenger.DispatchEvent("event_show_progress_indicator", key);
        Messenger.DispatchEvent("event_set_progress_indicator_progress", key, progress);
        if (progress < 1f) return;

        Messenger.DispatchEvent("event_hide_progress_indicator");
        tool.SetDragEnable(false);
        tool.drager.BackPosition();
        callBack();
        tool.GetComponent<UIToolCompleteCheck>().Complete = true;
    }
}
