/*
 * Popup for level 3's mask step. Scissors dragged to their target slide left and switch
 * FacialSlot1, which enables the facial tool with a hand hint. Placing the facial tool shows
 * FacialSlot2 and enables a touch, and two taps move FacialSlot2 to displays 1 and 2. The second
 * tap completes the popup, which closes after 1 s. Closing reports the finish flag to Level3's
 * GameViewController.MaskFinish.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MaskPopup : BasePopUp
{
    [Space]
    public RectTransform handClickTip;
    public RectTransform handUITip;
    public UnityEngine.ParticleSystem smallParticle;
    public UnityEngine.ParticleSystem doneParticle;
    public UIToolCompleteCheck FacialTool;
    public UIToolCompleteCheck ScissorTool;
    public SpriteTouch FacialTouch;
    public Bone2D.Slot FacialSlot1;
    public Bone2D.Slot FacialSlot2;
    /// <summary>
    /// Stays false unless OnComplete ran, so closing early reports false and MaskFinish changes
    /// nothing.
    /// </summary>
    bool finish = false;
    private int touchNum = 0;
    private void Awake()
    {
    }
    public void OnScissorHover(CollisionTriggerTool tool)
    {
        Transform target = tool.currentCollider.transform;
        target.Find("Arrow").gameObject.SetActive(false);
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () => {
            // SetRelative makes the move 80 units left of the tool's current local x, taking 0.7
            // s.
            tool.transform.DOLocalMoveX(-80, 0.7f).SetRelative().OnComplete(()=> {
                FacialSlot1.displayIndex = 1;
                ShowParticle(FacialSlot1.transform.GetChild(0).position);
                tool.RemoveCurrentCollider(() => { }, true);
                tool.drager.BackPosition();
                AudioManager.Instance.PlaySoundEffect("Vo/61");
                FacialTool.SetTouchEnable(true);
                // The hint moves from the facial tool to FacialSlot2's first child, showing where
                // to drop it.
                ShowHandTip(FacialTool.transform.position, FacialSlot2.transform.GetChild(0).position,0.7f);
            });
        });
    }

    public void OnFacialHover(CollisionTriggerTool tool)
    {
        Transform target = tool.currentCollider.transform;
        target.Find("Arrow").gameObject.SetActive(false);
        AudioManager.Instance.PlaySoundEffect("Sounds/facialmask");
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () => {
            tool.drager.BackPosition();
            FacialSlot2.displayIndex = 0;
            ShowParticle(FacialTouch.transform.position);
            FacialTouch.touchEnable = true;
            handClickTip.gameObject.SetActive(true);
        });
    }

    public void OnFacialTouch()
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/top");
        FacialTouch.touchEnable = false;
        handClickTip.gameObject.SetActive(false);
        // The touch is re-enabled after 1 s. The hint returns only while fewer than two taps were
        // made. For example, the first tap sets touchNum to 1 and display 1, and the hint comes
        // back. The second tap sets 2, display 2, and OnComplete.
        StartCoroutine(DelayCallFunc(1f, ()=> {
            FacialTouch.touchEnable = true;
            if(touchNum < 2) 
                handClickTip.gameObject.SetActive(true);
        }));
        touchNum++;
        if(touchNum == 1)
        {
            FacialSlot2.displayIndex = 1;
        }else if(touchNum == 2)
        {
            FacialSlot2.displayIndex = 2;
            OnComplete();
        }
    }

    private void ShowParticle(Vector3 pos)
    {
        smallParticle.transform.position = pos;
        smallParticle.Play();
    }

    private void ShowHandTip(Vector3 startPos, Vector3 endPos, float during = 0.7f)
    {
        // Any running hint tween is killed first so that a new hint restarts cleanly. SetLoops(6)
        // repeats the move six times, 4.2 s at 0.7 s, before hiding the hand.
        handUITip.DOKill();
        handUITip.position = startPos;
        handUITip.gameObject.SetActive(true);
        handUITip.DOMove(endPos, during).SetLoops(6).OnComplete(() => {
            handUITip.gameObject.SetActive(false);
            handUITip.DOKill();
        });
    }

    private void HideHandTip()
    {
        handUITip.gameObject.SetActive(false);
    }

    private void OnComplete()
    {
        finish = true;
        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        // OnFinished waits 1 s after the particles start and then calls Close, which triggers
        // OnClose.
        StartCoroutine(OnFinished());
    }

    IEnumerator OnFinished()
    {
        yield return new WaitForSeconds(1f);
        Close();
    }
    protected override void OnUnlockContents() {
    }

    protected override IEnumerator Start() {
        return base.Start();
    }

    protected override void OnStart() {
        base.OnStart();
    }

    protected override void OnShow() {
        base.OnShow();
        // The first hint slides from the scissors 3 units to the left.
        ShowHandTip(ScissorTool.transform.position, ScissorTool.transform.position + new Vector3(-3, 0, 0));
    }

    protected override void OnClose() {
        base.OnClose();
        // Reports the flag after base closing, so MaskFinish sees true only if both taps were
        // made.
        Level3.LevelPageManager.Instance.gameViewController.MaskFinish(finish);
    }
}
