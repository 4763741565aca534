/*
 * Drives the player cat in a side-scrolling run. Start wires the joystick events and the jump
 * button, and Update turns the stick's x and a growing vertical speed into CharacterController
 * moves. Jump allows two jumps between landings. Every clip change goes through PlayAnim, which
 * clears the Spine tracks and sets one clip on track 1 after an optional delay. It also raises
 * needRun, so the next joystick event picks a run clip again. Falling below local y -10 freezes
 * input and opens the replay popup. Replay fades a mask in, puts the cat 6 units back and restores
 * control half a second later.
 */
using Spine.Unity;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CatController : MonoBehaviour
{
    /// <summary>
    /// Set in Start, not Awake, so other scripts can reach it only after this Start has run.
    /// </summary>
    public static CatController instance;
    private RunController runController;
    public SkeletonAnimation CatAnimation;
    public GameObject Arrow;
    /// <summary>
    /// While false, Update returns at once, so no gravity or movement is applied, and Jump does
    /// nothing.
    /// </summary>
    private bool couldMove = true;
    public bool CouldMove { get => couldMove; set => couldMove = value; }

    /// <summary>
    /// Gravity is taken off the vertical speed per second; Speed scales the whole move vector, the
    /// vertical part included.
    /// </summary>
    private float Gravity = 5f, Speed = 5f;
    private bool couldJump = true;
    public bool CouldJump { get => couldJump; set => couldJump = value; }
    private ETCJoystick joy;
    private JoystickController joyStick;
    private UITouchScale jumpTouch;
    public GameObject HandTip, HandClickTip;
    public Transform GameFailPopup;
    private UITouchScale ReplayBtn, OverBtn;

    private Vector2 MoveDirection;
    private bool fallDown;
    /// <summary>
    /// Counts jump presses since the last landing; only the first two give lift or a clip.
    /// </summary>
    private int jumpTimes;
    /// <summary>
    /// Stick x from the previous movement event, used to spot a change of direction.
    /// </summary>
    private float curDirValue;
    /// <summary>
    /// Raised by PlayAnim and by the start of joystick movement, so the next movement event chooses
    /// the run clip again even when the direction has not changed.
    /// </summary>
    bool needRun = true;
    /// <summary>
    /// Stick x at or beyond which a landing goes straight into running.
    /// </summary>
    private float runValue = 0.2f;
    /// <summary>
    /// Seconds between a jump clip and its falling clip.
    /// </summary>
    private float jumpDelay = 0.5f;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        runController = transform.GetComponentInParent<RunController>();
        joyStick = runController.MoveTouchGroup.GetComponentInChildren<JoystickController>();
        // Jump is bound to the first UITouchScale under MoveTouchGroup; the popup buttons are
        // found by their child names.
        jumpTouch = runController.MoveTouchGroup.GetComponentInChildren<UITouchScale>();
        ReplayBtn = GameFailPopup.Find("ReplayBtn").GetComponent<UITouchScale>();
        OverBtn = GameFailPopup.Find("OverBtn").GetComponent<UITouchScale>();
        jumpTouch.onTouchDown.AddListener(Jump);
        ReplayBtn.onTouchDown.AddListener(OnReplayBtnTouch);
        OverBtn.onTouchDown.AddListener(OnOverBtnTouch);

        joyStick.OnStartJoystickMovement += (arg1, arg2) =>
        {
            needRun = true;
            Arrow.SetActive(false);
        };

        joyStick.OnJoystickMovement += (arg1, arg2) =>
        {
            // The clip is reset only when the new x has a different sign from the last one
            // (product at or below zero) or when needRun is set, so steady movement doesn't
            // restart the run loop on every event. Example: last x 0.5 and new x -0.3 give -0.15,
            // so runL starts; last 0.5 and new 0.7 give 0.35, and with needRun false nothing
            // changes.
            if (arg2.x * curDirValue <= 0 || needRun)
            {
                // In the air the jump clips are kept, but curDirValue still updates below.
                if (GetComponent<CharacterController>().isGrounded)
                {
                    if (arg2.x > 0)
                    {
                        CatAnimation.state.SetAnimation(1, "runR", true);
                        needRun = false;
                        AudioManager.Instance.PlayMusic("run", 1f, true, false);
                    }
                    else if (arg2.x < 0)
                    {
                        CatAnimation.state.SetAnimation(1, "runL", true);
                        needRun = false;
                        AudioManager.Instance.PlayMusic("run", 1f, true, false);
                    }
                    else
                    {
                        PlayAnim("standbyR", true);
                        AudioManager.Instance.StopMusicByPath("run");
                    }
                }
            }
            curDirValue = arg2.x;
        };

        joyStick.OnEndJoystickMovement += (obj) =>
        {
            AudioManager.Instance.StopMusicByPath("run");
            if (GetComponent<CharacterController>().isGrounded)
            {
                // An x of exactly zero counts as facing right.
                if (MoveDirection.x >= 0)
                {
                    PlayAnim("standbyR", true);
                }
                else
                {
                    PlayAnim("standbyL", true);
                }
            }
        };
    }

    public void OnJoyMoveStart()
    {

    }

    /// <summary>
    /// Sets MoveDirection.x only when grounded; while movement is allowed, Update overwrites x from
    /// the joystick every frame.
    /// </summary>
    public void OnJoyMove(Vector2 dir)
    {
        // 仅在地面时才切换状态
        if (GetComponent<CharacterController>().isGrounded)
        {
            MoveDirection.x = dir.x;

            if (dir.x > 0)
            {
                CatAnimation.state.SetAnimation(1, "runR", true);
            }
            else if (dir.x < 0)
            {
                CatAnimation.state.SetAnimation(1, "runL", true);
            }
            else
            {
                PlayAnim("standbyR", true);
            }
        }
    }

    public void OnJoyMoveEnd()
    {
        // 仅在地面时才切换状态
        if (GetComponent<CharacterController>().isGrounded)
        {
            if (MoveDirection.x >= 0)
            {
                PlayAnim("standbyR", true);
            }
            else
            {
                PlayAnim("standbyL", true);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!couldMove)
        {
            return;
        }        
        MoveDirection.x = joyStick.Coordinates.x;
        // Gravity accumulates into y every frame; landing resets it below. The steady downward
        // Move keeps CharacterController.isGrounded reporting true.
        MoveDirection.y -= Gravity * Time.deltaTime;
        // The move hint hides once the stick is pushed right by 0.1 or more.
        if(MoveDirection.x >= 0.1 && HandTip.activeSelf)
        {
            HandTip.SetActive(false);
        }
        // Caps the upward speed at 5; jumps set it to 1.7.
        if (MoveDirection.y >= 5f)
        {
            MoveDirection.y = 5f;
        }
        
        // Left boundary: once the cat's local x is below -5, Move is called only while the stick
        // points right, so the cat can walk back in but no further out.
        if (transform.localPosition.x >= -5f || MoveDirection.x > 0)
        {
            GetComponent<CharacterController>().Move(MoveDirection * Speed * Time.deltaTime);
        }

        // Landing re-arms both jumps and clears the fall speed. If a jump set fallDown, the landing
        // clip is chosen from the stick: at 0.2 or beyond the cat runs, and below that it stands
        // after 0.5 s.
        if (GetComponent<CharacterController>().isGrounded)
        {
            couldJump = true;
            jumpTimes = 0;
            MoveDirection.y = 0;
            if (fallDown)
            {
                if (MoveDirection.x >= runValue)
                {
                    PlayAnim("jumpRfalldown", false);
                    PlayAnim("runR", true);
                }
                else if (MoveDirection.x >= 0 && MoveDirection.x < runValue)
                {                    
                    PlayAnim("jumpRfalldown", false);
                    PlayAnim("standbyR", true, 0.5f);
                }
                else if (MoveDirection.x >= -runValue && MoveDirection.x < 0)
                {
                    PlayAnim("jumpLfalldown", false);
                    PlayAnim("standbyL", true, 0.5f);
                }
                else
                {
                    PlayAnim("jumpLfalldown", false);
                    PlayAnim("runL", true);
                }
            }
            fallDown = false;
        }

        // A fall below local y -10 ends the attempt: both flags go false, which stops Update's
        // work and Jump until replay restores them.
        if(transform.localPosition.y < -10f)
        {
            couldMove = false;
            couldJump = false;
            ShowReplayPopup();
        }
    }

    /// <summary>
    /// Each press while allowed adds to jumpTimes. The first two set the vertical speed to 1.7 and
    /// play a jump clip, then its fall clip after jumpDelay; each has its own sound. A third press
    /// before landing only raises the count. Facing comes from MoveDirection.x, and zero counts as
    /// right. Setting fallDown makes the next grounded frame in Update play a landing clip.
    /// </summary>
    public void Jump()
    {
        if (couldJump && couldMove)
        {
            if(HandClickTip.activeSelf)
            {
                HandClickTip.SetActive(false);
            }
            AudioManager.Instance.StopMusicByPath("run");
            jumpTimes++;
            if (jumpTimes <= 2)
            {
                MoveDirection.y = 1.7f;
            }
            if (jumpTimes == 1)
            {
                AudioManager.Instance.PlaySoundEffect("swipe_one", 1f);
                if (MoveDirection.x >= 0)
                {
                    fallDown = true;
                    PlayAnim("jumpR1");
                    PlayAnim("jumpRfall", false, jumpDelay);
                }
                else if (MoveDirection.x < 0)
                {
                    fallDown = true;
                    PlayAnim("jumpL1");
                    PlayAnim("jumpLfall", false, jumpDelay);
                }
            }
            else if (jumpTimes == 2)
            {
                AudioManager.Instance.PlaySoundEffect("swipe_two", 1f);
                if (MoveDirection.x >= 0)
                {
                    fallDown = true;
                    PlayAnim("jumpR2-1");
                    PlayAnim("jumpRfall", false, jumpDelay);                    
                }
                else if (MoveDirection.x < 0)
                {
                    fallDown = true;
                    PlayAnim("jumpL2-1");
                    PlayAnim("jumpLfall", false, jumpDelay);
                }
            }
        }
    }

    /// <summary>
    /// Each call starts its own coroutine, so the clip whose delay ends last stays on the track. A
    /// delayed call overrides any clip set in the meantime. Example: jumpR1 plays now, and
    /// jumpRfall replaces it 0.5 s later.
    /// </summary>
    private void PlayAnim(string animName, bool isLoop = false, float delay = 0)
    {
        StartCoroutine(DelayCallBack(delay, () =>
                {
                    CatAnimation.state.ClearTracks();
                    CatAnimation.state.SetAnimation(1, animName, isLoop);
                    needRun = true;
                }));
    }

    private System.Collections.IEnumerator DelayCallBack(float delay, Action callBack)
    {
        yield return new WaitForSeconds(delay);
        callBack();
    }

    /// <summary>
    /// 显示重玩界面
    /// </summary>
    private void ShowReplayPopup()
    {
        // The popup's video-unlock callback ends the run through OnOverBtnTouch, and its button
        // callback replays only when passed true.
        GameReplayPopUpController failPopup = BasePopUp.Show<GameReplayPopUpController>("GameReplayPopUp");
        failPopup.SetVideoUnlockCallback("xxx", OnOverBtnTouch);
        failPopup.btnCallBack += (obj) =>
          {
              if (obj)
              {
                  OnReplayBtnTouch();
              }
          };
        AudioManager.Instance.PlaySoundEffect("game_fail");
    }

    private void ShowGameOverPopup()
    {
        // Scales the fail popup in and makes its two buttons tappable again.
        GameFailPopup.DOScaleY(1f, 0.5f).SetEase(Ease.OutBack);
        EnableTouch();
    }

    /// <summary>
    /// The buttons are disabled first so no second tap lands during the 0.5 s scale-out; then
    /// RunController.GameOver ends the level.
    /// </summary>
    public void OnOverBtnTouch()
    {
        EnableTouch(false);
        GameFailPopup.DOScaleY(0, 0.5f).SetEase(Ease.InBack);
        Arrow.SetActive(false);
        runController.GameOver();
    }

    public void OnReplayBtnTouch()
    {
        EnableTouch(false);
        GameFailPopup.DOScaleY(0, 0.5f).SetEase(Ease.InBack);
        // Everything inside runs only once the mask is fully opaque, so the move of 6 units back
        // on x and to y -1.66 is hidden. Control returns 0.5 s later, while the mask fades out.
        Level4.LevelPageManager.Instance.gameViewController.Mask.DOFade(1, 0.5f).OnComplete(() =>
        {
            transform.localPosition = new Vector3(transform.localPosition.x - 6f, -1.66f, transform.localPosition.z);
            Arrow.SetActive(true);
            if (MoveDirection.x >= 0)
            {
                PlayAnim("standbyR", true);
            }
            else if (MoveDirection.x < 0)
            {
                PlayAnim("standbyL", true);
            }
            StartCoroutine(DelayCallBack(0.5f,()=> 
            { 
                couldMove = true;
                couldJump = true;
            }));
            Level4.LevelPageManager.Instance.gameViewController.Mask.DOFade(0, 0.5f);
        });
    }

    /// <summary>
    /// With raycastTarget off, the button images ignore touches; called with no argument, it turns
    /// them back on.
    /// </summary>
    private void EnableTouch(bool couldTouch = true)
    {
        OverBtn.GetComponent<Image>().raycastTarget = couldTouch;
        ReplayBtn.GetComponent<Image>().raycastTarget = couldTouch;
    }
}
