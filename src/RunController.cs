/*
 * Holds the run level's shared state: a static Instance set in Awake for other scripts to use in
 * Start, camera following on x, and a rescue counter shown on the progress bar. SaveSuccess fills
 * the bar and calls GameOver at six rescues. GameOver hides the hints, stops following, recenters
 * the camera and tells the game view that all tools are done. FoodController is a popup that
 * counts nine food placements, plays finishing effects and closes a second later. On close it
 * reports whether all nine were reached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class RunController : MonoBehaviour
{
    public static RunController Instance;
    public SkeletonAnimation CatArm;
    public Transform MoveTouchGroup;
    public Transform Progress;
    public Image Bar;
    public Transform Word;

    private int totalFinishNum = 6, curFinishNum;
    private bool cameraFollow = true;

    public bool NeedCameraFollow { get => cameraFollow; set => cameraFollow = value; }
    // Start is called before the first frame update

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        CameraFollow();
    }

    public void GameStart()
    {
        Progress.DOScaleY(1f, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            Word.DOScale(1f, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                Word.DOScale(0f, 0.3f).SetEase(Ease.OutBack).SetDelay(1f);
            });
        });
    }

   private void CameraFollow()
    {
        // Following starts once the cat's parent passes local x -2. A new 0.1 s tween on x starts
        // every frame, so the camera eases after the cat.
        if(CatArm.transform.parent.localPosition.x > -2f && cameraFollow)
        {
            Camera.main.transform.DOMoveX(CatArm.transform.parent.position.x, 0.1f);
        }
    }

    public void SaveSuccess()
    {
        curFinishNum++;
        // The float cast avoids integer division: 3 rescues give 3/6 = 0.5 fill, not 0.
        Bar.fillAmount = (float)curFinishNum / totalFinishNum;
        if(curFinishNum >= totalFinishNum)
        {
            GameOver();
        }        
    } 

    public void GameOver()
    {
        Level4.LevelPageManager.Instance.uiController.HideHandClickTip();
        Level4.LevelPageManager.Instance.uiController.HideHandTip();
        Level4.LevelPageManager.Instance.PlayRandomSoundImmediately();
        Progress.DOScaleY(0, 0.5f).SetEase(Ease.InBack);
        // Following is turned off and its running tweens killed before the camera is reset to
        // x 0, so nothing can pull it back.
        cameraFollow = false;
        Camera.main.transform.DOKill();
        Camera.main.transform.position = new Vector3(0, Camera.main.transform.position.y, Camera.main.transform.position.z);
        Level4.LevelPageManager.Instance.gameViewController.OnAllToolDone();
    }
}

public class FoodController : BasePopUp
{
    [Space]
    public RectTransform handClickTip, handUITip;
    public ParticleSystem doneParticle;
    Level5.GameViewController gameViewController;
    int finishNum = 0;
    private bool _isFinished;

    private void Awake()
    {
        gameViewController = GameObject.Find("GameView").GetComponent<Level5.GameViewController>();
    }

    //碰撞摄像头触发碰撞调用
    public void OnFoodHover(CollisionTriggerTool tool)
    {        
        // The callback runs after the tool reaches its target. Destroy takes effect at the end of
        // the frame, so tool.currentCollider can still be read after it. The target's sprite frame
        // switches to index 1, and the ninth placement completes the popup.
        CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
        {
            Destroy(tool.gameObject);
            Level5.LevelPageManager.Instance.PlayQuanpingsmallParticleAt(tool.currentCollider.transform.position, true);
            tool.currentCollider.transform.parent.GetComponent<DisplaySpriteFrames>().displayIndex = 1;
            finishNum++;
            if (finishNum >= 9)
            {
                OnComplete();
            }
        });
    }

    void OnComplete()
    {
        _isFinished = true;
        AudioManager.Instance.PlaySoundEffect("Vo/125");
        doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        StartCoroutine(OnFinished());
    }

    IEnumerator OnFinished()
    {
        yield return new WaitForSeconds(1f);
        Close();
    }

    protected override void OnUnlockContents()
    {

    }

    protected override System.Collections.IEnumerator Start()
    {
        checkViewLoaded = Level5.LevelPageManager.Instance.gameViewController;
        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnShow()
    {
        base.OnShow();
        handUITip.gameObject.SetActive(true);
        // The hand hint slides by (100, -450) over 1 s. With DOTween's default restart loop it
        // repeats 8 times, then hides.
        handUITip.DOLocalMove(new Vector3(100, -450, 0), 1f).SetRelative().SetLoops(8).OnComplete(() =>
        {
            handUITip.gameObject.SetActive(false);
        });
    }

    protected override void OnClose()
    {
        base.OnClose();
        // _isFinished is false if the popup closes before nine placements.
        gameViewController.FoodFinish(_isFinished);
    }
}
