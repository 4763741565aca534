/*
 * Runs the dress-up scene of level 1. Awake caches the main armature's clothing, sleeve, shoe and
 * ball slots. The tool hover, pick and confirm callbacks then change those slots' display indices,
 * toggle the left block layer, play voice lines and particles, and mark each tool done through
 * SetToolDone. The zoom methods tween container and bg together. When the dance ends, DanceEnd
 * reaches OnAllToolsDone after 3.7 seconds, and StartFinishStory plays finishStory once before
 * handing off to OnGameDone.
 */
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using Bone2D;
using LevelPageManager = Level1.LevelPageManager;

namespace Level1
{
    public class GameViewController : BaseGameViewController
    {
        public LevelStartStory startStory;
        public LevelFinishStory finishStory;

        public DanceController danceController;
        public ParticleSystem DanceFinishParticle;

        /// <summary>
        /// These slots belong to the main armature and are filled once in Awake; the change and
        /// confirm handlers below set their display indices and read their positions.
        /// </summary>
        private Slot ClothSlot;
        private Slot DressSlot;

        private Slot SleeveLSlot1;
        private Slot SleeveLSlot2;
        private Slot SleeveRSlot1;
        private Slot SleeveRSlot2;

        private Slot ShoeLSlot;
        private Slot ShoeRSlot;

        private Slot BallSlot1;
        private Slot BallSlot2;

        /// <summary>
        /// Cleared after the first successful ball popup, so the hand tip from the ball tool to the
        /// ball slot shows at most once per scene.
        /// </summary>
        private bool showHandTip = true;
        /// <summary>
        /// Set on the first run of StartFinishStory, after which later runs return at once. This
        /// means the A key, DanceEnd or any other OnAllToolsDone caller cannot start the finish
        /// story twice.
        /// </summary>
        private bool _finish = false;

        /// <summary>
        /// Each lookup is a fixed child path under mainArmature. Find returns null for a missing
        /// path, and the chained GetComponent call then throws, so renamed armature slots need
        /// these strings changed too.
        /// </summary>
        void Awake()
        {
            ClothSlot = mainArmature.transform.Find("slots/clothes_0").GetComponent<Slot>();
            DressSlot = mainArmature.transform.Find("slots/dress_0").GetComponent<Slot>();

            SleeveLSlot1 = mainArmature.transform.Find("slots/sleeveL_0").GetComponent<Slot>();
            SleeveLSlot2 = mainArmature.transform.Find("slots/sleeveL_1_2").GetComponent<Slot>();
            SleeveRSlot1 = mainArmature.transform.Find("slots/sleeveR_0").GetComponent<Slot>();
            SleeveRSlot2 = mainArmature.transform.Find("slots/sleeveR_1_2").GetComponent<Slot>();

            ShoeLSlot = mainArmature.transform.Find("slots/shoesL_0").GetComponent<Slot>();
            ShoeRSlot = mainArmature.transform.Find("slots/shoesR_0").GetComponent<Slot>();

            BallSlot1 = mainArmature.transform.Find("slots/ball_1").GetComponent<Slot>();
            BallSlot2 = mainArmature.transform.Find("slots/ball_2").GetComponent<Slot>();


        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        protected override void Start()
        {
            base.Start();
        }
        /// <summary>
        /// Pressing A goes straight to OnAllToolsDone and the finish story, whatever tools are
        /// done.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                OnAllToolsDone();
            }
        }
        /// <summary>
        /// The end handler is added after StartStory returns, so it relies on OnStoryEnd being
        /// raised later rather than inside StartStory. When it runs, it calls the caller's callback
        /// first and then switches to the level music.
        /// </summary>
        public void ShowStory(Action callBack)
        {
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            startStory.StartStory();
            startStory.OnStoryEnd += () =>
            {
                callBack();
                PlayBgMusicGently("BGM/LV1_game");
            };
        }
        public void StartGame()
        {

        }

        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }
        /// <summary>
        /// Both tweens last 0.4 seconds with the same ease, so scale and offset arrive together;
        /// there is no completion callback.
        /// </summary>
        public void ZoomInBody()
        {
            container.DOScale(1.5f, 0.4f).SetEase(Ease.OutQuad);
            container.DOLocalMove(new Vector3(-0.31f, 2.64f, 0), 0.4f).SetEase(Ease.OutQuad);
        }
        /// <summary>
        /// The callback hangs on the container move only. bg scales to 1.2 rather than 1.3 and
        /// moves to its own offset over the same 2 seconds.
        /// </summary>
        public void ZoomInHead(Action callback = null)
        {
            float duration = 2f;
            Ease ease = Ease.InOutSine;
            container.DOScale(1.3f, duration).SetEase(ease);
            container.DOLocalMove(new Vector3(0.2f, -0.5f, 0), duration).SetEase(ease).OnComplete(() =>
            {
                if (callback != null) callback();
            });

            bg.DOScale(1.2f, duration).SetEase(ease);
            bg.DOLocalMove(new Vector3(0.2f, 0.5f, 0), duration).SetEase(ease);
        }

        /// <summary>
        /// Returns container and bg to scale 1 at the origin over 1.2 seconds; the callback fires
        /// when the container move completes.
        /// </summary>
        public void ZoomOut(Action callback = null)
        {
            float duration = 1.2f;
            Ease ease = Ease.InOutSine;
            container.DOScale(1f, duration).SetEase(ease);
            container.DOLocalMove(Vector3.zero, duration).SetEase(ease).OnComplete(() =>
            {
                if (callback != null) callback();
            });

            bg.DOScale(1f, duration).SetEase(ease);
            bg.DOLocalMove(Vector3.zero, duration).SetEase(ease);
        }

        private void ShowMainArmature(Action callback)
        {
        }
        /// <summary>
        /// The hover handlers share one pattern: hide the Arrow child of the touched collider,
        /// block the left side, open the second bar for this tool (0 cloth, 1 dress, 2 shoe) and
        /// send the tool back. The re-enable handler is added before BackPosition so it is in place
        /// when the return tween ends.
        /// </summary>
        public void OnTool1ClothHover(CollisionTriggerTool tool)
        {
            var item = tool.currentCollider.transform;
            item.Find("Arrow").gameObject.SetActive(false);
            ShowLeftBlockLayer();
            LevelPageManager.Instance.uiController.ShowSecondBar(0);
            tool.drager.OnTweenOverAction += (UGUIDrag obj) => { tool.SetDragEnable(true); };
            tool.drager.BackPosition();
        }

        public void OnChangeCloth(GameObject go)
        {
            LevelPageManager.Instance.PlayRandomSoundImmediately();
            // index is the picked button's position among its siblings. Slot display 0 is skipped,
            // so the first button (index 0) shows cloth display 1.
            int index = DisplayGameObjects.GetIndexInParent(go);
            ClothSlot.displayIndex = index + 1;

            // The sleeves follow the cloth choice. Index 0 gives sleeve displays 1 and 0, index 2
            // gives 2 and 1, and every other index sets all four sleeve slots to -1.
            if (index == 0)
            {
                SleeveLSlot1.displayIndex = 1;
                SleeveLSlot2.displayIndex = 0;

                SleeveRSlot1.displayIndex = 1;
                SleeveRSlot2.displayIndex = 0;
            }
            else if (index == 2)
            {
                SleeveLSlot1.displayIndex = 2;
                SleeveLSlot2.displayIndex = 1;

                SleeveRSlot1.displayIndex = 2;
                SleeveRSlot2.displayIndex = 1;
            }
            else
            {
                SleeveLSlot1.displayIndex = -1;
                SleeveLSlot2.displayIndex = -1;

                SleeveRSlot1.displayIndex = -1;
                SleeveRSlot2.displayIndex = -1;
            }
        }

        /// <summary>
        /// Confirming lifts the left block, plays the voice line, fires a large particle at the
        /// cloth slot's first child and marks ClothTool done.
        /// </summary>
        public void OnClothConfirmed()
        {
            ShowLeftBlockLayer(false);

            AudioManager.Instance.PlaySoundEffect("Vo/13", 1, 1f);

            LevelPageManager.Instance.PlayQuanpingBigParticleAt(ClothSlot.transform.GetChild(0).position, true);

            SetToolDone("ClothTool", true, true);
        }

        public void OnTool2DressHover(CollisionTriggerTool tool)
        {
            var item = tool.currentCollider.transform;
            item.Find("Arrow").gameObject.SetActive(false);

            ShowLeftBlockLayer();

            tool.drager.OnTweenOverAction += (UGUIDrag obj) => { tool.SetDragEnable(true); };
            tool.drager.BackPosition();

            LevelPageManager.Instance.uiController.ShowSecondBar(1);
        }

        /// <summary>
        /// Uses the same offset as the cloth, so button index 2 shows dress display 3.
        /// </summary>
        public void OnChangeDress(GameObject go)
        {
            int index = DisplayGameObjects.GetIndexInParent(go);
            DressSlot.displayIndex = index + 1;

            LevelPageManager.Instance.PlayRandomSoundImmediately();
        }

        public void OnDressConfirmed()
        {
            ShowLeftBlockLayer(false);

            AudioManager.Instance.PlaySoundEffect("Vo/15", 1, 1f);

            LevelPageManager.Instance.PlayQuanpingBigParticleAt(DressSlot.transform.GetChild(0).position, true);

            SetToolDone("DressTool", true, true);
        }

        public void OnTool3ShoeHover(CollisionTriggerTool tool)
        {
            var item = tool.currentCollider.transform;
            item.Find("Arrow").gameObject.SetActive(false);

            ShowLeftBlockLayer();

            LevelPageManager.Instance.uiController.ShowSecondBar(2);

            tool.drager.OnTweenOverAction += (UGUIDrag obj) => { tool.SetDragEnable(true); };
            tool.drager.BackPosition();
        }
        public void OnChangeShoe(GameObject go)
        {
            int index = DisplayGameObjects.GetIndexInParent(go);
            // Both feet take the same display, so one button changes the pair.
            ShoeLSlot.displayIndex = index + 1;
            ShoeRSlot.displayIndex = index + 1;

            LevelPageManager.Instance.PlayRandomSoundImmediately();
        }
        public void OnShoeConfirmed()
        {
            ShowLeftBlockLayer(false);

            AudioManager.Instance.PlaySoundEffect("Vo/17", 1, 1f);

            // Shoes get the small particle, placed at the left shoe only.
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(ShoeLSlot.transform.GetChild(0).position, true);

            SetToolDone("ShoeTool", true, true);
        }

        /// <summary>
        /// The ball has no picker. The hover alone sets both ball slots to display 0, marks
        /// BallTool done and flags the tool as clickable, so a later click opens the popup through
        /// OnTool4BallClick.
        /// </summary>
        public void OnTool4BallHover(CollisionTriggerTool tool)
        {
            var item = tool.currentCollider.transform;
            item.Find("Arrow").gameObject.SetActive(false);
            tool.drager.OnTweenOverAction += (UGUIDrag obj) => { tool.SetDragEnable(true); };
            tool.drager.BackPosition();

            BallSlot1.displayIndex = 0;
            BallSlot2.displayIndex = 0;

            SetToolDone("BallTool", true, true);

            tool.GetComponent<UIToolCompleteCheck>().clickTool = true;
            // The particle is offset 5 units on x from the first ball slot child.
            LevelPageManager.Instance.PlayQuanpingBigParticleAt(BallSlot1.transform.GetChild(0).position + new Vector3(5, 0), true);
        }
        public void OnTool4BallClick(CollisionTriggerTool tool)
        {
            AudioManager.Instance.PlaySoundEffect("Vo/18");
            AudioManager.Instance.PlaySoundEffect("Vo/19", 1, 2f);

            LevelPageManager.Instance.uiController.ShowSecondPopup<BallPopup>("BallPopup", tool.transform);
        }

        /// <summary>
        /// Called with the popup result, after the left side has been blocked. On success, the tool
        /// stops being clickable; 0.7 seconds later the hand tip shows if still pending and the
        /// block lifts. On failure, the block lifts at once and the tool can be clicked again.
        /// </summary>
        public void OnBallFinish(bool isFinish)
        {
            // The indexer throws if BallTool is not a key in allToolsDic.
            var go = allToolsDic["BallTool"];
            UIToolCompleteCheck tool = go.GetComponent<UIToolCompleteCheck>();

            ShowLeftBlockLayer();

            if (isFinish)
            {
                AudioManager.Instance.PlaySoundEffect("Vo/22");

                tool.clickTool = false;
                StartCoroutine(DelayCallBack(0.7f, () =>
                {
                    if (showHandTip)
                    {
                        LevelPageManager.Instance.uiController.ShowHandTip(tool.transform.position, BallSlot1.transform.GetChild(0).position, 1f);
                    }
                    showHandTip = false;
                    ShowLeftBlockLayer(false);
                }));
            }
            else
            {
                ShowLeftBlockLayer(false);
                tool.clickTool = true;
            }
        }
        public void OnTool5DanceHover(CollisionTriggerTool tool)
        {
            var item = tool.currentCollider.transform;
            item.Find("Arrow").gameObject.SetActive(false);
        }
        /// <summary>
        /// Swaps the background to the bg2 sprite from Resources and hides the first bar. The dance
        /// starts only once the book button hide reports back through its callback.
        /// </summary>
        public void OnTool5DanceClick(CollisionTriggerTool tool)
        {
            bg.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("bg2");

            AudioManager.Instance.PlaySoundEffect("Vo/23");
            AudioManager.Instance.PlaySoundEffect("Vo/24", 1, 1.2f);

            LevelPageManager.Instance.uiController.HideFirstBar();
            LevelPageManager.Instance.uiController.HideBookBtn(()=> {
                danceController.DanceStart();
            });
        }

        /// <summary>
        /// Blocks input, plays the finish particle, sounds and victory animation, then enters
        /// OnAllToolsDone after 3.7 seconds.
        /// </summary>
        public void DanceEnd()
        {
            DanceFinishParticle.Play();
            ShowLeftBlockLayer();

            AudioManager.Instance.PlaySoundEffect("win");
            AudioManager.Instance.PlaySoundEffect("cheer", 1, 1.2f);
            AudioManager.Instance.PlaySoundEffect("Vo/25",1,2.7f);

            mainArmature.PlayAnimation("victory");

            StartCoroutine(DelayCallBack(3.7f, OnAllToolsDone));
        }

        protected override void OnAllToolsDone()
        {
            StartCoroutine(StartFinishStory());

        }
        /// <summary>
        /// After the guard, switches music, hides the first bar and book button, and waits 1.5
        /// seconds. It then enables finishStory with its scale reset to one. OnGameDone is added as
        /// the end handler after StartStory is called.
        /// </summary>
        IEnumerator StartFinishStory()
        {
            if (_finish)
                yield break;

            _finish = true;
            PlayBgMusicGently("BGM/LV1_story");
            LevelPageManager.Instance.uiController.HideFirstBar();
            baseUIController.HideBookBtn();
            yield return new WaitForSeconds(1.5f);
            finishStory.enabled = true;
            finishStory.transform.localScale = Vector3.one;
            finishStory.StartStory();
            finishStory.OnStoryEnd += OnGameDone;
        }

        void AlisaAttackedSound()
        {
            // Range with int bounds excludes the upper bound, so index is 1 or 2 and the clip is
            // scream1 or scream2.
            int index = UnityEngine.Random.Range(1, 3);
            AudioManager.Instance.PlaySoundEffect($"scream{index}", 1, 0.2f);
        }

        /// <summary>
        /// Stops the fly and bee music before the base completion logic runs.
        /// </summary>
        protected override void OnGameDone()
        {
            AudioManager.Instance.StopMusicByPath("fly");
            AudioManager.Instance.StopMusicByPath("bee");

            base.OnGameDone();
        }
    }

}
