using UnityEngine;

/// <summary>
/// Nail popup. The child picks one of the nails, which the hand shows, and then finishes. Closing
/// reports the result and the nail to GameViewController.NailFinish.
/// </summary>
public class NailPopup : BasePopUp
{
    [Space]
    public Bone2D.Slot NailSlot;
    public SpriteTouch FinishTouch;
    private int nailIndex = -1;
    /// <summary>Stays false unless the child finished, so closing early changes nothing.</summary>
    bool finish = false;

    public void OnChangeNail(GameObject go)
    {
        nailIndex = go.GetIndexInParent();
        NailSlot.displayIndex = nailIndex;
        Level3.LevelPageManager.Instance.PlayRandomSoundImmediately();
        // Finishing is possible once a nail is chosen.
        FinishTouch.touchEnable = true;
    }

    public void OnFinishTouch()
    {
        finish = true;
        Close();
    }

    protected override void OnClose()
    {
        base.OnClose();
        Level3.LevelPageManager.Instance.gameViewController.NailFinish(finish, nailIndex);
    }
}
