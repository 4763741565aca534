/*
 * Places a one-time hint in the level. Once the cat comes within 1 world unit, it freezes the
 * cat's movement for 1 s and shows one of two hints. For a jump it puts particles and a tap hint
 * on the jump button; for a move it swings a hand across the joystick. needRemind goes false on
 * the first trigger, so each instance fires once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

public class RemindController : MonoBehaviour
{
    public enum ActionType
    {
        Move,
        Jump
    }

    public Transform handTip;
    public ActionType CurType = ActionType.Jump;
    public Transform JumpBtn;
    public Transform Joystick;
    private RunController runController;
    private Transform catTrans;
    private float distance;
    private static Action rg;
    bool needRemind = true;
    // Start is called before the first frame update
    void Start()
    {
        runController = RunController.Instance;
        catTrans = runController.CatArm.transform;
    }

    // Update is called once per frame
    void Update()
    {
        if(!needRemind)
        {
            return;
        }
        distance = Vector2.Distance(catTrans.position, transform.position);
        if (distance <= 1f)
        {
            Remind(CurType);
        }
    }

    /// <summary>
    /// CatController.instance must already be set, since this is reached from Update.
    /// </summary>
    private void Remind(ActionType action)
    {
        CatController.instance.CouldMove = false;        
        StartCoroutine(DelayCallBack(1f, () =>
        {
            CatController.instance.CouldMove = true;
        }));
        needRemind = false;
        switch (action)
        {
            case ActionType.Jump:
                Level4.LevelPageManager.Instance.PlayQuanpingsmallParticleAt(JumpBtn.position, true);
                Level4.LevelPageManager.Instance.uiController.ShowHandClickTip(JumpBtn.position);
                break;
            case ActionType.Move:

                handTip.position = Joystick.position;
                handTip.gameObject.SetActive(true);
                Level4.LevelPageManager.Instance.PlayQuanpingsmallParticleAt(Joystick.position, true);
                // The hand first moves 35 to the right, then yoyos forever over 70 back, so it
                // swings between 35 right and 35 left of the joystick.
                handTip.DOLocalMoveX(35f, 0.5f).SetRelative().OnComplete(() =>
                {
                    handTip.DOLocalMoveX(-70, 0.5f).SetRelative().SetLoops(-1, LoopType.Yoyo);
                });
                break;
            default:
                break;
        }
    }

    private IEnumerator DelayCallBack(float delay, Action callBack)
    {
        yield return new WaitForSeconds(delay);
        // A null callback is skipped.
        if(callBack != null)
        {
            callBack();
        }
    }

}
