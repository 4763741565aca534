/*
 * Runs a timed tap-the-button minigame that drives a Bone2D armature through dance animations.
 * DanceStart opens the panel and spawns a button at a random spot. Tapping the button raises
 * curArmIndex and plays that dance clip; if eachTime seconds pass first, curArmIndex drops and the
 * Miss marker pops. Each result destroys the button, refreshes the progress bar from curArmIndex
 * and leads to a new button. This repeats until curArmIndex reaches 4, when the panel collapses
 * and the game view is told the dance ended.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DanceController : MonoBehaviour
{

    Transform Miss;
    Image Bar;
    Transform BtnTemplate;
    Transform BtnGroup;
    Bone2D.Armature mainArm;
    float curProgress;
    private bool finish;

    Transform currentShakeTarget;
    float minPosX = -200f;
    float maxPosX = 200f;
    float minPosY = -350f;
    float maxPosY = 350f;
    /// <summary>
    /// Dance level, clamped to -1..4. It starts at -1, and reaching 4 takes five net successes and
    /// ends the game.
    /// </summary>
    int curArmIndex = -1;
    float eachTime = 2f;//每个按钮的间隔时间


    private void Awake()
    {
        Miss = transform.Find("Miss");
        Bar = transform.Find("Progress/bar").GetComponent<Image>();
        BtnTemplate = transform.Find("btn");
        mainArm = GameObject.Find("GameView/Container/emma").GetComponent<Bone2D.Armature>();
        BtnGroup = transform.Find("BtnGroup");
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void DanceStart()
    {
        transform.DOScaleY(1, 0.5f).OnComplete(() =>
        {
            ShowBtn();
            finish = false;
        });
    }

    private void ShowBtn()
    {
        // Local position inside BtnGroup, within ±200 horizontally and ±350 vertically.
        var posX = Random.Range(minPosX, maxPosX);
        var posY = Random.Range(minPosY, maxPosY);

        var btn = Instantiate(BtnTemplate, BtnGroup);

        btn.localPosition = new Vector3(posX, posY, 0);
        btn.localScale = Vector3.one;
        // The Miss marker sits on the newest button, so a timeout pops it there.
        Miss.position = btn.position;
        // Sprite number is level + 2: level -1 loads button_1 and level 3 loads button_5.
        btn.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>(string.Format("button/button_{0}", curArmIndex + 2));

        btn.gameObject.SetActive(true);
        ParticleSystem part = btn.GetComponentInChildren<ParticleSystem>();
        part.Play();

        // The click hint appears only at the lowest level.
        if (curArmIndex == -1)
        {
            Level1.LevelPageManager.Instance.uiController.ShowHandClickTip(btn.position);
        }

        // Every button gets its own timeout, even one that is tapped; TimeOut checks for that.
        StartCoroutine(DelayCallBack(eachTime, () =>
        {
            TimeOut(btn);
        }));
    }

    void TimeOut(Transform btn)
    {
        // A tapped button is destroyed in BtnEndEvent, after which Unity's null comparison reports
        // it as null, so its pending timeout does nothing.
        if (btn != null)
        {
            Level1.LevelPageManager.Instance.uiController.HideHandClickTip();
            btn.GetComponentInChildren<SpriteTouch>().touchEnable = false;
            btn.DOScale(Vector3.zero, 0.2f).OnComplete(() =>
            {
                //逻辑失败
                BtnEndEvent(btn, false);
            });
        }
    }

    void BtnEndEvent(Transform btn, bool success)
    {
        if (success)
        {
            // A success steps up one level, and the clamp holds it at 4 at most.
            curArmIndex++;
            if (curArmIndex <= -1)
            {
                curArmIndex = -1;
            }
            else if (curArmIndex >= 4)
            {
                curArmIndex = 4;
            }

            if (curArmIndex < 0)
            {
                mainArm.PlayAnimationByIndex(5, ShowBtn);
            }
            else
            {
                // Plays the clip for the new level, then clip 5. It then spawns the next button,
                // or at level 4 sets finish, collapses the panel and tells the game view.
                mainArm.PlayAnimationByIndex(curArmIndex, () =>
                {
                    mainArm.PlayAnimationByIndex(5);
                    if (curArmIndex < 4)
                    {
                        ShowBtn();
                    }
                    else
                    {
                        finish = true;
                        transform.DOScaleY(0, 0.5f);
                        Level1.LevelPageManager.Instance.gameViewController.DanceEnd();
                    }
                });
            }
        }
        else
        {
            // A miss steps down one level but not below -1. It flashes the bar width and pops the
            // Miss marker before the next button appears.
            curArmIndex--;
            if (curArmIndex <= -1)
            {
                curArmIndex = -1;
            }
            else if (curArmIndex >= 4)
            {
                curArmIndex = 4;
            }

            Bar.transform.DOScaleX(0, 0.3f).SetLoops(2, LoopType.Yoyo);
            Miss.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                Miss.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).SetDelay(0.5f).OnComplete(() =>
                {
                    ShowBtn();
                });
            });
        }

        // Both outcomes destroy the button here, before the animations they start have finished.
        Destroy(btn.gameObject);
        ShowProgress();
    }

    void ShowProgress()
    {
        // Example: level -1 gives 0, level 0 gives 0.2 and level 4 gives 1.0; the clamps guard
        // both ends.
        curProgress = curArmIndex * 0.2f + 0.2f;
        if (curProgress >= 1)
        {
            curProgress = 1;
        }
        else if (curProgress <= 0)
        {
            curProgress = 0;
        }

        Bar.fillAmount = curProgress;
    }


    public void OnBtnTouch(SpriteTouch tool)
    {
        Level1.LevelPageManager.Instance.uiController.HideHandClickTip();
        Level1.LevelPageManager.Instance.PlayRandomSoundImmediately();

        tool.touchEnable = false;
        Level1.LevelPageManager.Instance.PlayQuanpingsmallParticleAt(tool.transform.position, true);
        // BtnEndEvent runs before the shake, so the level and the progress update at once.
        BtnEndEvent(tool.transform.parent, true);
        Shake(tool.transform, () =>
        {
            tool.transform.parent.localScale = Vector3.zero;
        });
    }

    /// <summary>
    /// Squashes and stretches a target, then restores its scale, ignoring a repeat call for the
    /// current target. With during 0.6 the steps take 0.15, 0.15 and 0.2 s. When x and y scale
    /// share a sign, x widens while y shrinks; otherwise both shrink, then both grow.
    /// </summary>
    void Shake(Transform target, System.Action callBack = null, float changeScale = 0.15f, float during = 0.6f)
    {
        if (currentShakeTarget == target)
        {
            return;
        }
        currentShakeTarget = target;
        Vector3 baseScale = target.localScale;
        Sequence mySequence = DOTween.Sequence();
        if (baseScale.x * baseScale.y > 0)
        {
            mySequence.Append(target.DOScale(new Vector3(baseScale.x + changeScale, baseScale.y - changeScale, baseScale.z), during / 4));
            mySequence.Append(target.DOScale(new Vector3(baseScale.x - changeScale, baseScale.y + changeScale, baseScale.z), during / 4));
        }
        else
        {
            mySequence.Append(target.DOScale(new Vector3(baseScale.x - changeScale, baseScale.y - changeScale, baseScale.z), during / 4));
            mySequence.Append(target.DOScale(new Vector3(baseScale.x + changeScale, baseScale.y + changeScale, baseScale.z), during / 4));
        }
        mySequence.Append(target.DOScale(new Vector3(baseScale.x, baseScale.y, baseScale.z), during / 3));
        mySequence.Play();
        mySequence.OnComplete(() =>
        {
            callBack?.Invoke();
        });
    }

    IEnumerator DelayCallBack(float delay, System.Action callBack)
    {
        yield return new WaitForSeconds(delay);
        callBack?.Invoke();
    }
}
