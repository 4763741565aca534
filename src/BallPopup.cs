/*
 * Runs a step-by-step ball-repair popup in which dragged tools and tapped sprites advance a fixed
 * sequence by changing Bone2D slot display indices. Each handler ends its step by enabling the
 * next tool or touch target. The tape hover enables tool2, and six rope hovers unlock Touch1 and
 * Touch2. Two tape touches unlock RopeTouch, the parameterless OnTapeTouch enables tool3, and the
 * scissor hover unlocks Rope2Touch. OnRope2Touch then enables tool4, the comb erase enables tool5,
 * and the tool5 hover closes the popup. The counters ropeIndex and tapeNum and the changeBallSlot
 * flags carry progress between calls, and closing reports whether the spray step was reached.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BallPopup : BasePopUp
{
    [Space()]
    public RectTransform handClickTip;
    public RectTransform handUITip;
    public ParticleSystem smallParticle;
    public ParticleSystem doneParticle;
    public Transform ToolGroup;

    public SpriteTouch Touch1;
    public SpriteTouch Touch2;
    public SpriteTouch RopeTouch;
    public SpriteTouch Rope2Touch;
    public Bone2D.Slot BallSlot;
    public Bone2D.Slot TapeSlot1;
    public Bone2D.Slot TapeSlot2;
    /// <summary>
    /// Rope graphics by stage: one rope hover reveals each of indices 1 to 6, the rope touch swaps
    /// 0 and 6 for 7, and the scissors replace 7 with 8.
    /// </summary>
    public Bone2D.Slot[] RopeSlots = new Bone2D.Slot[9];
    public GameObject Line;
    /// <summary>
    /// One-shot flags, so HandleEraseImage switches BallSlot to display 1 and then to display 2
    /// once each as the alpha falls.
    /// </summary>
    bool changeBallSlot = true;
    bool changeBallSlot2 = true;
    /// <summary>
    /// Set only at the end of OnTool5Hover; OnClose passes it on, so closing before that point
    /// reports false.
    /// </summary>
    bool finish;
    Level1.GameViewController gameViewController;

    void Awake()
    {
        gameViewController = GameObject.Find("GameView").GetComponent<Level1.GameViewController>();
        // Clears the progress stored under this key, which has the tool-name-plus-target-name form
        // that HandleEraseImage uses for its keys, so the erase step starts at zero.
        Messenger.DispatchEvent("event_clear_progress_indicator_progress", "tool4combTarget");
    }

    /// <summary>
    /// Counts rope hovers. The first hover moves it to 1, so these hovers never reveal
    /// RopeSlots[0].
    /// </summary>
    int ropeIndex = 0;
    /// <summary>
    /// Counts tapped tape pieces; the second tap unlocks RopeTouch.
    /// </summary>
    int tapeNum = 0;

    public void OnTapeHover(CollisionTriggerTool tool)
    {
        var currentTarget = tool.currentCollider.transform;
        currentTarget.Find("Arrow").gameObject.SetActive(false);
        // Added on every hover call; it re-enables dragging once the tool's return tween finishes.
        tool.drager.OnTweenOverAction += (obj) =>
        {
            tool.SetDragEnable(true);
        };
        AudioManager.Instance.PlaySoundEffect("Sounds/tape", 1);
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
        {
            //开启对应的胶带
            var slot = currentTarget.parent.GetComponent<Bone2D.Slot>();
            slot.displayIndex = 0;
            ShowParticle(slot.transform.GetChild(0).position);
            tool.drager.BackPosition();
            // Removing the hovered collider stops the tool from triggering this tape again. tool2
            // and its voice line follow only after the removal completes.
            tool.RemoveCurrentCollider(() =>
            {
                EnableTool("tool2");
                AudioManager.Instance.PlaySoundEffect("Vo/20", 1);
            }, true);
        }, 0.2f);
    }


    public void OnRopeHover(CollisionTriggerTool tool)
    {
        var currentTarget = tool.currentCollider.transform;
        currentTarget.Find("Arrow").gameObject.SetActive(false);
        tool.drager.OnTweenOverAction += (obj) =>
        {
            // Dragging comes back half a second after the return tween ends, not at once.
            StartCoroutine(DelayCallFunc(0.5f,
              () =>
              {
                  tool.SetDragEnable(true);
              }));

        };
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
        {
            HideHandTip();
            ropeIndex += 1;
            // Hovers past the sixth do nothing. Example: the sixth hover sets ropeIndex to 6,
            // shows RopeSlots[6], hides 1 to 5 and unlocks both tape touches.
            if (ropeIndex <= 6)
            {
                RopeSlots[ropeIndex].displayIndex = 0;
                ShowParticle(RopeTouch.transform.position);
                tool.drager.BackPosition();
                if (ropeIndex == 6)
                {
                    // After this loop only slots 0 and 6 stay visible; the parameterless
                    // OnTapeTouch later swaps them for slot 7.
                    for (int i = 1; i < 6; i++)
                    {
                        RopeSlots[i].displayIndex = -1;
                    }

                    tool.RemoveCurrentCollider(() =>
                    {
                        AudioManager.Instance.PlaySoundEffect("Vo/21", 1);
                        Touch1.touchEnable = true;
                        Touch2.touchEnable = true;
                        Touch1.transform.Find("hand").gameObject.SetActive(true);
                        Touch2.transform.Find("hand").gameObject.SetActive(true);
                    }, true);
                }
                else
                {
                    // Between rope hovers the hand tip replays from tool2 to the rope.
                    StartCoroutine(DelayCallFunc(0.5f, () =>
                    {
                        ShowHandTip(ToolGroup.Find("tool2").position, RopeTouch.transform.position, 0.7f);
                    }));
                }
            }
        }, 0.2f);
    }

    /// <summary>
    /// Handles one tape target: it disables the target, hides its hint child and tape slot, and
    /// counts the tap. The second tap unlocks RopeTouch and, after half a second, plays particles
    /// at tool2.
    /// </summary>
    public void OnTapeTouch(SpriteTouch tool)
    {
        AudioManager.Instance.PlaySoundEffect("Sounds/tape", 1);
        tool.touchEnable = false;
        tool.transform.GetChild(0).gameObject.SetActive(false);
        tool.transform.parent.GetComponent<Bone2D.Slot>().displayIndex = -1;
        ShowParticle(tool.transform.position);
        tapeNum += 1;
        if (tapeNum >= 2)
        {
            RopeTouch.touchEnable = true;
            RopeTouch.transform.Find("hand").gameObject.SetActive(true);
            StartCoroutine(DelayCallFunc(0.5f, () =>
            {
                ShowParticle(ToolGroup.Find("tool2").position);
            }));
        }
    }

    /// <summary>
    /// This parameterless overload acts on RopeTouch. It hides rope slots 0 and 6, shows 7, then
    /// enables the scissors tool and the cut line.
    /// </summary>
    public void OnTapeTouch()
    {
        AudioManager.Instance.PlaySoundEffect("drop", 1);
        RopeTouch.touchEnable = false;
        RopeTouch.transform.GetChild(0).gameObject.SetActive(false);
        RopeSlots[0].displayIndex = -1;
        RopeSlots[6].displayIndex = -1;
        RopeSlots[7].displayIndex = 0;
        ShowParticle(RopeTouch.transform.position);
        EnableTool("tool3");
        Line.SetActive(true);
    }


    public void OnScissorHover(CollisionTriggerTool tool)
    {
        var currentTarget = tool.currentCollider.transform;
        currentTarget.Find("Arrow").gameObject.SetActive(false);
        tool.drager.OnTweenOverAction += (obj) =>
        {
            tool.SetDragEnable(true);
        };
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
        {
            //开启对应的剪刀
            tool.transform.DOLocalRotate(new Vector3(0, 0, 60), 0.3f).OnComplete(() =>
            {
                tool.transform.DOLocalMoveX(-80, 0.7f).SetRelative().OnComplete(() =>
                {
                    Line.SetActive(false);
                    RopeSlots[7].displayIndex = -1;
                    RopeSlots[8].displayIndex = 0;
                    ShowParticle(RopeTouch.transform.position);
                    // The callback is empty, and the next touch is unlocked directly below without
                    // waiting for the collider removal.
                    tool.RemoveCurrentCollider(() =>
                    {
                    }, true);
                    tool.drager.BackPosition();
                    Rope2Touch.touchEnable = true;
                    Rope2Touch.transform.Find("hand").gameObject.SetActive(true);
                }
                );
            }
            );
        }, 0.2f);
    }

    /// <summary>
    /// Swaps the last rope piece for the ball graphic and enables the comb tool.
    /// </summary>
    public void OnRope2Touch()
    {
        AudioManager.Instance.PlaySoundEffect("drop", 1);
        Rope2Touch.touchEnable = false;
        Rope2Touch.transform.GetChild(0).gameObject.SetActive(false);
        RopeSlots[8].displayIndex = -1;
        BallSlot.displayIndex = 0;
        ShowParticle(RopeTouch.transform.position);
        EnableTool("tool4");
    }

    public void OnCombHover(CollisionTriggerTool tool)
    {
        var currentTarget = tool.currentCollider.transform;
        currentTarget.Find("Arrow").gameObject.SetActive(false);
        tool.drager.OnTweenOverAction += (obj) =>
        {
            tool.SetDragEnable(true);
        };
        // Each call erases a little. The done callback runs only after HandleEraseImage reaches
        // its threshold and the tool's return tween ends.
        HandleEraseImage(tool, () =>
        {
            //擦洗完成
            BallSlot.displayIndex = 2;
            EnableTool("tool5");
        }, 0.005f);
    }

    /// <summary>
    /// Lowers the alpha of the Image on the hovered collider's parent by delta on each call and
    /// reports progress, mapping alpha 1 to 0 and alpha 0.3 to 1. Example with delta 0.005: about
    /// 140 calls take a full alpha down to 0.3, and at alpha 0.65 progress is 1 - 0.35/0.7 = 0.5.
    /// </summary>
    public void HandleEraseImage(CollisionTriggerTool tool, Action doneCallback, float delta = 0.005f, bool destroyCollider = true, bool autoBackPos = true)
    {
        var currentTarget = tool.currentCollider.transform;
        var arrow = currentTarget.Find("Arrow");
        if (arrow)
        {
            arrow.gameObject.SetActive(false);
        }

        var uiarrow = currentTarget.Find("UIArrow");
        if (uiarrow)
        {
            uiarrow.gameObject.SetActive(false);
        }

        Vector3 point = currentTarget.position;

        // Alpha is read back from this Image on every call, so the Image color is the only store
        // of erase progress.
        Image currSlot = tool.currentCollider.transform.parent.GetComponent<Image>();

        var color = currSlot.color;
        color.a -= delta;
        float progress = 1 - (color.a - 0.3f) / 0.7f;
        // Because this is else-if, when both thresholds pass in the same call, display 1 is set
        // now and display 2 on a later call.
        if (color.a <= 0.7f && changeBallSlot)
        {
            BallSlot.displayIndex = 1;
            changeBallSlot = false;
        }
        else if (color.a <= 0.4f && changeBallSlot2)
        {
            BallSlot.displayIndex = 2;
            changeBallSlot2 = false;
        }

        Messenger.DispatchEvent("event_show_progress_indicator", tool.name + currentTarget.name);
        Messenger.DispatchEvent("event_set_progress_indicator_progress", tool.name + currentTarget.name, progress);

        var handleTarget = tool.GetComponent<HandleTarget>();
        if (handleTarget == null)
        {
            handleTarget = tool.gameObject.AddComponent<HandleTarget>();
        }

        // userBool marks a tool that already has the hide listener, so repeated erase calls add it
        // only once.
        if (!handleTarget.userBool)
        {
            tool.onToolEnd.AddListener(() =>
            {
                Messenger.DispatchEvent("event_hide_progress_indicator");
            });
            handleTarget.userBool = true;
        }

        // At the threshold the Image fades to clear over 0.5 s, the collider is removed, and
        // doneCallback waits for the tool's return tween.
        if (color.a <= 0.3f)
        {
            color.a = 0;
            DOTween.To(() => currSlot.color, (e) =>
            {
                currSlot.color = e;
            }, Color.clear, 0.5f);
            tool.RemoveCurrentCollider(() =>
            {
                if (autoBackPos)
                {
                    tool.drager.BackPosition();
                }
                // Subscribed inside the removal callback, after BackPosition has started, so
                // doneCallback fires when the tool arrives back.
                tool.drager.OnTweenOverAction += (obj) =>
                {
                    tool.StopSounds();
                    doneCallback();
                };
            }, destroyCollider);
            GamePageManager.gamePageInstance.quanpingsmallParticle.transform.position = point;
            GamePageManager.gamePageInstance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny", 1);
        }
        else
        {
            // Below the threshold, the lowered alpha is written back and waits for the next call.
            currSlot.color = color;
        }
    }
    public void OnTool5Hover(CollisionTriggerTool tool)
    {
        var currentTarget = tool.currentCollider.transform;
        currentTarget.Find("Arrow").gameObject.SetActive(false);
        tool.drager.OnTweenOverAction += (obj) =>
        {
            tool.SetDragEnable(true);
        };
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
        {
            // Slides the sprayer 50 units right and plays its child particle. One second later it
            // sets ball display 3, marks finish, and closes after one more second.
            tool.transform.DOLocalMoveX(50, 0.7f).SetRelative().OnComplete(() =>
            {
                var particle = tool.GetComponentInChildren<ParticleSystem>();
                particle.Play();
                AudioManager.Instance.PlaySoundEffect("mistspray", 1);
                StartCoroutine(DelayCallFunc(1, () =>
                {
                    tool.RemoveCurrentCollider(() =>
                    {
                    }, true);
                    tool.drager.BackPosition();
                    BallSlot.displayIndex = 3;
                    finish = true;
                    doneParticle.Play();
                    AudioManager.Instance.PlaySoundEffect("UI/shiny", 1);
                    StartCoroutine(DelayCallFunc(1, () =>
                    {
                        Close();
                    }));
                }));
            }
            );
        }, 0.2f);
    }

    /// <summary>
    /// Enables the named tool's touch and points the hand tip from that tool toward RopeTouch, the
    /// one destination used for every tool.
    /// </summary>
    void EnableTool(string name)
    {
        ToolGroup.Find(name).GetComponent<UIToolCompleteCheck>().SetTouchEnable(true);
        ShowHandTip(ToolGroup.Find(name).position, RopeTouch.transform.position, 0.7f);
    }

    /// <summary>
    /// A single shared particle is moved to each new point before playing.
    /// </summary>
    void ShowParticle(Vector3 pos)
    {
        smallParticle.transform.position = pos;
        smallParticle.Play();
    }

    /// <summary>
    /// DOKill stops any earlier hint tween first. The move then repeats six times, 6 × 0.7 s = 4.2
    /// s by default, and the tip hides.
    /// </summary>
    void ShowHandTip(Vector3 startPos, Vector3 endPos, float during = 0.7f)
    {
        handUITip.DOKill();
        handUITip.position = startPos;
        handUITip.gameObject.SetActive(true);
        handUITip.DOMove(endPos, during).SetLoops(6).OnComplete(() =>
        {
            handUITip.gameObject.SetActive(false);
            handUITip.DOKill();
        });
    }

    void HideHandTip()
    {
        handUITip.gameObject.SetActive(false);
    }

    void OnComplete()
    {
        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny", 1);
        StartCoroutine(OnFinished());
    }

    /// <summary>
    /// Waits one second before closing, the same delay used after the spray step.
    /// </summary>
    IEnumerator OnFinished()
    {
        yield return new WaitForSeconds(1);
        Close();
    }

    protected override void OnUnlockContents()
    {
    }

    protected override IEnumerator Start()
    {
        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnShow()
    {
        base.OnShow();
        ShowHandTip(ToolGroup.Find("tool1").position, Touch1.transform.position);
    }

    /// <summary>
    /// Reports finish to the game view on close, whether or not the sequence was completed.
    /// </summary>
    protected override void OnClose()
    {
        base.OnClose();
        Level1.LevelPageManager.Instance.gameViewController.OnBallFinish(finish);
    }
}
