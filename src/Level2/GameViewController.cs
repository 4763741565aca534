/*
 * Runs the second level: an intro story, a chain of drag and tap tools applied to a character's
 * face, and a finish story. When the intro ends, the hand becomes tappable and opens the face
 * view. From there, tool steps unlock later ones: by enabling a UIToolCompleteCheck, by swapping
 * in the next tool with CommonToolLogicManager.HandleScaleTool, or by enabling a touch target.
 * Colour choices are written to matching slots on mainArmature and on a second armature found
 * under container, so both show the same look. Finishing the mascara step, or pressing A, closes
 * the face and starts the finish story, which _finish limits to one start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Bone2D;

namespace Level2
{
    /// <summary>
    /// mainArmature, container, bg and baseUIController are inherited members. This class only
    /// wires level-specific handlers and the order in which the steps unlock.
    /// </summary>
    public class GameViewController : BaseGameViewController
    {

        /// <summary>
        /// Static handle set in Awake. It holds whichever instance woke last and is not cleared in
        /// OnDestroy.
        /// </summary>
        public static GameViewController Instance;
        [Space]
        public LevelStartStory startStory;
		public LevelFinishStory finishStory;
        [Space]
        public RectTransform btnStore;
        public RectTransform btnHome;
        public RectTransform btnMoregame;
        public Transform Face;
        public SpriteTouch HandTouch;
        public FoamTool CleanserTool;
        public FoamCleanTool WashTool;
        /// <summary>
        /// These checks gate the makeup steps. An earlier step calls SetTouchEnable(true) on one of
        /// them to let the player pick the next tool.
        /// </summary>
        public UIToolCompleteCheck CleanserCheck, LipstickCheck, EyeshadowCheck, MascaraCheck;

        /// <summary>
        /// Targets handed to HandleScaleTool: index 0 after the wash tool, 1 after the water step
        /// and 2 after the lotion step, so at least three entries are required.
        /// </summary>
        public Transform[] Tools = new Transform[3];

        /// <summary>
        /// Cleared the first time the lipstick display callback runs, so the voice line and the
        /// eyeshadow unlock happen only once.
        /// </summary>
        private bool playSound = true;

        private Armature bigArm;
        /// <summary>
        /// Slots without a trailing 2 belong to mainArmature. Those with 2, plus pimpleSlot, belong
        /// to bigArm. All are resolved in Awake.
        /// </summary>
        private Slot lipStickSlot, eyeShadowSlot, mascaraSlot, facialSlot, lipStickSlot2, eyeShadowSlot2, mascaraSlot2, pimpleSlot;

        private System.Action CallBack;

        /// <summary>
        /// Every entry of each array is faded to transparent when its step finishes, walked by the
        /// array's full Length.
        /// </summary>
        public Slot[] WaterSlots = new Slot[3], LotionSlots = new Slot[3];
        /// <summary>
        /// Flashed from transparent to white and back as feedback when its step finishes.
        /// </summary>
        public Slot WaterSlot, LotionSlot;
        public Image LipStick, Eyelash;
        public SpriteTouch FacialTouch;
        /// <summary>
        /// Stopped when the intro story ends.
        /// </summary>
        public ParticleSystem Water;

        public GameViewController()
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        private void Awake()
        {
            Instance = this;

            // Transform.Find returns null when no child matches the path, so each of these lookups
            // throws unless the armature has exactly these slot children.
            lipStickSlot = mainArmature.transform.Find("slots/mouth").GetComponent<Slot>();
            eyeShadowSlot = mainArmature.transform.Find("slots/eyeshadow_1").GetComponent<Slot>();
            mascaraSlot = mainArmature.transform.Find("slots/eyelash").GetComponent<Slot>();

            // Second armature under container. The OnChange handlers write the same display index
            // to its slots as to the main ones, and OnAllToolsDone animates it.
            bigArm = container.Find("Lv2_alisa").GetComponent<Armature>();
            lipStickSlot2 = bigArm.transform.Find("slots/mouth").GetComponent<Slot>();
            eyeShadowSlot2 = bigArm.transform.Find("slots/eyeshadow_1").GetComponent<Slot>();
            mascaraSlot2 = bigArm.transform.Find("slots/eyelash").GetComponent<Slot>();
            pimpleSlot = bigArm.transform.Find("slots/pimple").GetComponent<Slot>();

            facialSlot = mainArmature.transform.Find("slots/facial").GetComponent<Slot>();
            
        }

        /// <summary>
        /// Latched by the first StartFinishStory run; later runs stop at the check.
        /// </summary>
        private bool _finish = false;

        /// <summary>
        /// Each call adds another OnStoryEnd handler, so the handler fires once per call made
        /// before the story ends. On story end the water effect stops, finishStory is enabled ahead
        /// of use, and HandTouch becomes tappable with a click tip on it, leading to OnHandTouch.
        /// </summary>
        public void ShowStory(Action callBack)
        {

            startStory.StartStory();

            startStory.OnStoryEnd += () =>
            {
                Water.Stop();
                finishStory.enabled = true;

                HandTouch.touchEnable = true;

                LevelPageManager.Instance.uiController.ShowHandClickTip(HandTouch.transform.position);
            };
        }

        protected override void Start()
        {
            base.Start();

            // Bound after base.Start. The lambdas pass the tools themselves, so the handlers
            // receive the component that finished.
            CleanserTool.onAddComplete.AddListener(
                () => OnCleanserComplete(CleanserTool)
            );
            
            WashTool.onCleanComplete.AddListener(
                () => OnWashComplete(WashTool)
            );
        }

        /// <summary>
        /// A call with no arguments binds to this overload rather than ZoomInHead(Action), because
        /// C# prefers the candidate that needs no omitted optional parameters. It kills running
        /// tweens on container and bg first. Over 2 s, linear, container goes to scale 1.3 at (0.2,
        /// -0.5) while bg goes to 1.2 at (0.2, 0.5).
        /// </summary>
        public void ZoomInHead()
        {
            float duration = 2f;
            Ease ease = Ease.Linear;

            container.DOKill();
            bg.DOKill();

            container.DOScale(1.3f, duration).SetEase(ease);
            container.DOLocalMove(new Vector3(0.2f, -0.5f, 0), duration).SetEase(ease).OnComplete(() =>
            {
            });

            bg.DOScale(1.2f, duration).SetEase(ease);
            bg.DOLocalMove(new Vector3(0.2f, 0.5f, 0), duration).SetEase(ease);
        }

        /// <summary>
        /// Reverses ZoomInHead over 1.2 s, bringing both transforms back to scale 1 at the local
        /// origin. The same overload rule and DOKill apply.
        /// </summary>
        public void ZoomOut()
        {
            float duration = 1.2f;
            Ease ease = Ease.Linear;

            container.DOKill();
            bg.DOKill();

            container.DOScale(1f, duration).SetEase(ease);
            container.DOLocalMove(Vector3.zero, duration).SetEase(ease).OnComplete(() =>
            {
            });

            bg.DOScale(1f, duration).SetEase(ease);
            bg.DOLocalMove(Vector3.zero, duration).SetEase(ease);
        }

        // Update is called once per frame
        void Update()
        {
            // A jumps straight to OnAllToolsDone and Q advances the intro dialogue, skipping the
            // tool chain.
            if (Input.GetKeyDown(KeyCode.A))
            {
                OnAllToolsDone();
            }
            
            if (Input.GetKeyDown(KeyCode.Q))
            {
                startStory.StartNextDialogue();
            }
        }

        public void StartGame()
        {
        }

        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();

        }

        #region Logic


        /// <summary>
        /// Zooms container only, to scale 1.5 at (-0.31, 2.64) over 0.4 s with InOutSine; bg is
        /// left where it is.
        /// </summary>
        public void ZoomInBody()
        {
            container.DOScale(1.5f, 0.4f).SetEase(Ease.InOutSine);
            container.DOLocalMove(new Vector3(-0.31f, 2.64f, 0), 0.4f).SetEase(Ease.InOutSine);
        }

        /// <summary>
        /// Same targets as the parameterless ZoomInHead, but without DOKill, so tweens still
        /// running on container or bg keep competing with these. callback may be null and runs when
        /// the container move completes.
        /// </summary>
        public void ZoomInHead(System.Action callback = null)
        {
            float duration = 2f;
            Ease ease = Ease.Linear;

            container.DOScale(1.3f, duration).SetEase(ease);
            container.DOLocalMove(new Vector3(0.2f, -0.5f, 0), duration).SetEase(ease).OnComplete(() =>
            {
                if (callback != null) callback();
            });

            bg.DOScale(1.2f, duration).SetEase(ease);
            bg.DOLocalMove(new Vector3(0.2f, 0.5f, 0), duration).SetEase(ease);
        }

        /// <summary>
        /// Same targets as the parameterless ZoomOut, without DOKill. The optional callback fires
        /// when the container reaches the origin.
        /// </summary>
        public void ZoomOut(System.Action callback = null)
        {
            float duration = 1.2f;
            Ease ease = Ease.Linear;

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
        /// Turns on the mask and scales bigface to 100 on every axis over 0.5 s. HideFace undoes
        /// both in reverse order.
        /// </summary>
        private void ShowFace()
        {
            Face.Find("Mask").gameObject.SetActive(true);
            Face.Find("bigface").DOScale(Vector3.one * 100, 0.5f);
        }

        /// <summary>
        /// callBack is invoked without a null check, so callers must always pass one. The mask
        /// object is disabled only after the shrink finishes.
        /// </summary>
        private void HideFace(Action callBack)
        {
            Face.Find("bigface").DOScale(Vector3.zero, 0.5f).OnComplete(() =>
            {
                Face.Find("Mask").gameObject.SetActive(false);
                callBack();
            });
        }

        /// <summary>
        /// Handles the tap after the intro. It disables further taps and the tip, opens the face,
        /// and plays three RopeSwing effects with last arguments 0, 0.2 and 0.4. It then tweens
        /// btnStore, btnHome and btnMoregame to y = -60 in turn, with DOTween delays of 0, 0.1 and
        /// 0.2 s.
        /// </summary>
        public void OnHandTouch()
        {
            AudioManager.Instance.PlaySoundEffect("drop", 1f, 0f);
            HandTouch.touchEnable = false;
            LevelPageManager.Instance.uiController.HideHandClickTip();

            ShowFace();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0f);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.2f);
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.4f);

            btnStore.DOAnchorPosY(-60f, 0.2f, false).SetEase(Ease.OutBack);
            btnHome.DOAnchorPosY(-60f, 0.2f, false).SetDelay(.1f).SetEase(Ease.OutBack);
            

            btnMoregame.DOAnchorPosY(-60f, 0.2f, false).SetDelay(.2f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                // The particle is optional; it plays only if btnMoregame has one among its
                // children.
                if (btnMoregame.GetComponentInChildren<ParticleSystem>() != null)
                {
                    btnMoregame.GetComponentInChildren<ParticleSystem>().Play();
                }
            });
        }


        #region Tool1

        /// <summary>
        /// First face step. Each call adds another OnTweenOverAction handler that re-enables
        /// dragging. After the move, two branches run side by side. DelayCallBack with 0.5 hides
        /// the hovered slot and plays pain then happy on mainArmature. Meanwhile the tool's own
        /// armature plays "2animation"; when that ends, particles play, the tool returns, and once
        /// its collider is removed the bigArm pimple is hidden and CleanserCheck is enabled.
        /// </summary>
        public void OnTool1HandHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;

            currentTarget.Find("Arrow").gameObject.SetActive(false);
            tool.drager.OnTweenOverAction += (obj) =>
            {
                tool.SetDragEnable(true);
            };

            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                Armature arm = tool.GetComponentInChildren<Armature>();
                

                StartCoroutine(DelayCallBack(.5f, () =>
                {
                    // currentTarget was captured before the move, so this still names the collider
                    // hovered at the start, even though RemoveCurrentCollider runs later.
                    currentTarget.parent.GetComponent<Slot>().displayIndex = -1;
                    AudioManager.Instance.PlaySoundEffect("Sounds/squeeze", 1f, 0f);
                    AudioManager.Instance.PlaySoundEffect("Vo/ouch", 1f, 0f);
                    mainArmature.PlayAnimation("2Pain", () =>
                    {
                        mainArmature.PlayAnimation("4happy2_nocloseeye");
                    });
                }));

                arm.PlayAnimation("2animation", () =>
                {
                    LevelPageManager.Instance.PlayQuanpingsmallParticleAt(currentTarget.position, true);
                    tool.drager.BackPosition();

                    tool.RemoveCurrentCollider(() =>
                    {
                        AudioManager.Instance.PlaySoundEffect("Vo/39", 1f, 1f);
                        pimpleSlot.displayIndex = -1;
                        CleanserCheck.SetTouchEnable(true);
                    });
                });
            });
        }
         
        #endregion

        #region Tool2_Cleanser

        /// <summary>
        /// Input is blocked while the cleanser returns. When its return tween ends, the block lifts
        /// after 0.2, WashTool's foam total is refreshed, and only then does HandleScaleTool swap
        /// the cleanser for WashTool.
        /// </summary>
        public void OnCleanserComplete(FoamTool tool)
        {
            BlockLayer.Show("BlockLayer2");
            tool.drager.BackPosition();

            tool.drager.OnTweenOverActionOnce += (obj) =>
            {
                BlockLayer.Remove(.2f);
                
                WashTool.RefreshTotalFoamCount();
                
                CommonToolLogicManager.Instance.HandleScaleTool(tool.transform, WashTool.transform);
            };

        }

        /// <summary>
        /// Uses the same block-and-return pattern. When the return ends, the wash tool is reset,
        /// Tools[0] is scaled in and mainArmature switches to the happy animation.
        /// </summary>
        public void OnWashComplete(FoamCleanTool tool)
        {
            BlockLayer.Show("BlockLayer2");
            tool.drager.BackPosition();

            tool.drager.OnTweenOverActionOnce += (obj) =>
            {
                BlockLayer.Remove(.2f);
                tool.ResetTool();
                
                CommonToolLogicManager.Instance.HandleScaleTool(tool.transform, Tools[0].transform);
                mainArmature.PlayAnimation("4happy2_nocloseeye");
            };

        }

        #endregion

        #region Tool3_Lipstick

        /// <summary>
        /// Unlike the other hover handlers, this one null-checks currentCollider, so the arrow is
        /// hidden only when a collider is hovered. HandleDisplaySlot runs either way.
        /// </summary>
        public void OnTool3LipstickHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = null;

            if (tool.currentCollider != null)
            {
                currentTarget = tool.currentCollider.transform;
                currentTarget.Find("Arrow").gameObject.SetActive(false);
            }

            tool.drager.OnTweenOverAction += (obj) =>
            {
                tool.SetDragEnable(true);
            };

                    CommonToolLogicManager.Instance.HandleDisplaySlot(tool, () =>
                    {
                        // The first completion plays Vo/42 and enables EyeshadowCheck; later
                        // lipstick passes return here.
                        if (!playSound) return;
                        playSound = false;
                        AudioManager.Instance.PlaySoundEffect("Vo/42", 1f, 1f);
                        EyeshadowCheck.SetTouchEnable(true);

                    });
        }

        /// <summary>
        /// Tapping the lipstick check locks it, opens the second bar on page 0, fades the lip slot
        /// to alpha 0 over 0.3 s and clears one progress indicator through Messenger.
        /// </summary>
        public void OnTool3LipstickClick(CollisionTriggerTool tool)
        {
            tool.GetComponent<UIToolCompleteCheck>().SetTouchEnable(false);
            LevelPageManager.Instance.uiController.ShowSecondBar(0);
            CommonToolLogicManager.Instance.HandleSlotAlphaChange(lipStickSlot, new Color(1, 1, 1, 0), .3f);
            Messenger.DispatchEvent("event_clear_progress_indicator_progress", "EyeshadowToollipStickTarget");
        }

        /// <summary>
        /// The swatch index plus 2 becomes the display index on both lip slots; for example, the
        /// third swatch (index 2) sets displayIndex 4. The sprite from the swatch's second child is
        /// copied to the check's Display image now, and again each time the tool's return tween
        /// ends. Each change adds one more such handler.
        /// </summary>
        public void OnChangeLipstick(GameObject go)
        {
            int index = DisplayGameObjects.GetIndexInParent(go);
            lipStickSlot.displayIndex = index + 2;
            lipStickSlot2.displayIndex = index + 2;
            Sprite s = go.transform.GetChild(1).GetComponent<Image>().sprite;
            Image check = LipstickCheck.transform.Find("Display").GetComponent<Image>();
            CollisionTriggerTool tool = LipstickCheck.GetComponent<CollisionTriggerTool>();
            check.sprite = s;
            check.SetNativeSize();
            tool.drager.OnTweenOverAction += (obj) =>
            {
                check.sprite = s;
                check.SetNativeSize();
            };
        }

        /// <summary>
        /// clickTool is cleared. After 1.1 s the check is tappable again, and a hand tip points
        /// from it to the lip slot's first child, where OnTool3LipstickHover takes over.
        /// </summary>
        public void OnLipstickConfirmed()
        {
            UIToolCompleteCheck check = LipstickCheck.GetComponent<UIToolCompleteCheck>();
            check.clickTool = false;
            StartCoroutine(DelayCallBack(1.1f, () =>
            {
                check.SetTouchEnable(true);
                LevelPageManager.Instance.uiController.ShowHandTip(check.transform.position, lipStickSlot.transform.GetChild(0).position);
            }));
        }

        #endregion

        #region Tool4_Eyeshadow

        /// <summary>
        /// After the move, the collider is removed, the tool returns and the eyeshadow slot fades
        /// to full white over 0.5 s. If the check is already Complete, the method stops there;
        /// otherwise Vo/46 plays and MascaraCheck is enabled.
        /// </summary>
        public void OnTool4EyeshadowHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;

            currentTarget.Find("Arrow").gameObject.SetActive(false);
            tool.drager.OnTweenOverAction += (obj) =>
            {
                tool.SetDragEnable(true);
            };

            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                tool.RemoveCurrentCollider(() =>
                {
                });

                mainArmature.PlayAnimation("4happy2_nocloseeye");
                tool.drager.BackPosition();

                CommonToolLogicManager.Instance.HandleSlotAlphaChange(eyeShadowSlot, Color.white, .5f);
                if (tool.GetComponent<UIToolCompleteCheck>().Complete)
                    return;
                AudioManager.Instance.PlaySoundEffect("Vo/46", 1f, 1f);
                MascaraCheck.SetTouchEnable(true);

            });
        }

        /// <summary>
        /// Locks the check, opens bar page 1, resets the eyeshadow to display 0 and fades it to
        /// alpha 0 over 0.3 s.
        /// </summary>
        public void OnTool4EyeshadowClick(CollisionTriggerTool tool)
        {
            tool.GetComponent<UIToolCompleteCheck>().SetTouchEnable(false);
            LevelPageManager.Instance.uiController.ShowSecondBar(1);
            eyeShadowSlot.displayIndex = 0;
            CommonToolLogicManager.Instance.HandleSlotAlphaChange(eyeShadowSlot, new Color(1, 1, 1, 0), .3f);
        }

        /// <summary>
        /// The swatch index is used directly, unlike lipstick (+2) and mascara (+1), and both
        /// eyeshadow slots receive it. The sprite copy and extra handler follow the lipstick
        /// pattern.
        /// </summary>
        public void OnChangeEyeshadow(GameObject go)
        {
            int index = DisplayGameObjects.GetIndexInParent(go);
            eyeShadowSlot.displayIndex = index;
            eyeShadowSlot2.displayIndex = index;
            Sprite s = go.transform.GetChild(1).GetComponent<Image>().sprite;
            Image check = EyeshadowCheck.transform.Find("Display").GetComponent<Image>();
            CollisionTriggerTool tool = EyeshadowCheck.GetComponent<CollisionTriggerTool>();
            check.sprite = s;
            check.SetNativeSize();
            tool.drager.OnTweenOverAction += (obj) =>
            {
                check.sprite = s;
                check.SetNativeSize();
            };


        }

        /// <summary>
        /// Same pattern as OnLipstickConfirmed, with the hand tip aimed at the eyeshadow slot.
        /// </summary>
        public void OnEyeshadowConfirmed()
        {
            UIToolCompleteCheck check = EyeshadowCheck.GetComponent<UIToolCompleteCheck>();
            check.clickTool = false;
            StartCoroutine(DelayCallBack(1.1f, () =>
            {
                check.SetTouchEnable(true);
                LevelPageManager.Instance.uiController.ShowHandTip(check.transform.position, eyeShadowSlot.transform.GetChild(0).position);
            }));
        }
        #endregion

        #region Tool5_Mascara

        /// <summary>
        /// Last makeup step. When the display finishes and the check is not yet Complete,
        /// OnAllToolsDone is scheduled 2 s later. Each such pass schedules another call; _finish
        /// still lets the finish story start only once.
        /// </summary>
        public void OnTool5MascaraHover(CollisionTriggerTool tool)
        {

            Transform currentTarget = tool.currentCollider.transform;

            currentTarget.Find("Arrow").gameObject.SetActive(false);
            tool.drager.OnTweenOverAction += (obj) =>
            {
                tool.SetDragEnable(true);
            };

            CommonToolLogicManager.Instance.HandleDisplaySlot(tool, () =>
            {
                if (tool.GetComponent<UIToolCompleteCheck>().Complete) return;

                StartCoroutine(DelayCallBack(2, () =>
                {
                    OnAllToolsDone();
                }));
            });
        }

        /// <summary>
        /// Locks the check, opens bar page 2, fades the mascara slot out over 0.5 s, clears its
        /// progress indicator and switches mainArmature to the happy animation.
        /// </summary>
        public void OnTool5MascaraClick(CollisionTriggerTool tool)
        {
            tool.GetComponent<UIToolCompleteCheck>().SetTouchEnable(false);
            LevelPageManager.Instance.uiController.ShowSecondBar(2);
            CommonToolLogicManager.Instance.HandleSlotAlphaChange(mascaraSlot, new Color(1, 1, 1, 0), .5f);
            Messenger.DispatchEvent("event_clear_progress_indicator_progress", "MascaraTooleyeLashTarget");
            mainArmature.PlayAnimation("4happy2_nocloseeye");
        }

        /// <summary>
        /// The swatch index plus 1 goes to both mascara slots; for example, the first swatch (index
        /// 0) sets displayIndex 1.
        /// </summary>
        public void OnChangeMascara(GameObject go)
        {
            int index = DisplayGameObjects.GetIndexInParent(go);
            mascaraSlot.displayIndex = index + 1;
            mascaraSlot2.displayIndex = index + 1;
            Sprite s = go.transform.GetChild(1).GetComponent<Image>().sprite;
            Image check = MascaraCheck.transform.Find("Display").GetComponent<Image>();
            CollisionTriggerTool tool = MascaraCheck.GetComponent<CollisionTriggerTool>();
            check.sprite = s;
            check.SetNativeSize();
            tool.drager.OnTweenOverAction += (obj) =>
            {
                check.sprite = s;
                check.SetNativeSize();
            };
        }

        public void OnMascaraConfirmed()
        {
            UIToolCompleteCheck check = MascaraCheck.GetComponent<UIToolCompleteCheck>();
            check.clickTool = false;
            StartCoroutine(DelayCallBack(1.1f, () =>
            {
                check.SetTouchEnable(true);
                LevelPageManager.Instance.uiController.ShowHandTip(check.transform.position, mascaraSlot.transform.GetChild(0).position);
            }));
        }

        #endregion

        #region Tool7_WashCream

        /// <summary>
        /// The move uses the last two arguments, 0.2 and the offset (0, 1.2, 0). The hovered slot
        /// fades in over 1.2 s while the tool animates. Then particles and a random sound play and
        /// the tool returns. After the collider is removed, Tools[1] is scaled in, every WaterSlots
        /// entry fades out over 1 s, and WaterSlot fades to white and back over 1 s each, about 2 s
        /// in all.
        /// </summary>
        public void OnTool7WaterHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;

            currentTarget.Find("Arrow").gameObject.SetActive(false);
            tool.drager.OnTweenOverAction += (obj) =>
            {
                tool.SetDragEnable(true);
            };

            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                Armature arm = tool.GetComponentInChildren<Armature>();
                CommonToolLogicManager.Instance.HandleSlotAlphaChange(currentTarget.parent.GetComponent<Slot>(), Color.white, 1.2f);
                AudioManager.Instance.PlaySoundEffect("drop", 1f, 0.7f);

                arm.PlayAnimation("2animation", () =>
                {
                    LevelPageManager.Instance.PlayQuanpingsmallParticleAt(currentTarget.position, true);
                    LevelPageManager.Instance.PlayRandomSoundImmediately();
                    tool.drager.BackPosition();

                    tool.RemoveCurrentCollider(() =>
                    {
                        CommonToolLogicManager.Instance.HandleScaleTool(tool.transform, Tools[1].transform);

                        for (int i = 0; i < WaterSlots.Length; i++)
                        {
                            CommonToolLogicManager.Instance.HandleSlotAlphaChange(WaterSlots[i], new Color(1, 1, 1, 0), 1f);
                        }

                        CommonToolLogicManager.Instance.HandleSlotAlphaChange(WaterSlot, Color.white, 1f, () =>
                        {
                            CommonToolLogicManager.Instance.HandleSlotAlphaChange(WaterSlot, new Color(1, 1, 1, 0), 1f);
                        });
                    });
                });
            }, 0.2f, new Vector3(0, 1.2f, 0));
        }

        #endregion

        #region Tool8_WashMilk

        /// <summary>
        /// Same sequence as the water step, with the squeeze sound, LotionSlots and LotionSlot,
        /// handing over to Tools[2].
        /// </summary>
        public void OnTool8LotionHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;

            currentTarget.Find("Arrow").gameObject.SetActive(false);
            tool.drager.OnTweenOverAction += (obj) =>
            {
                tool.SetDragEnable(true);
            };

            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                Armature arm = tool.GetComponentInChildren<Armature>();
                CommonToolLogicManager.Instance.HandleSlotAlphaChange(currentTarget.parent.GetComponent<Slot>(), Color.white, 1.2f);
                AudioManager.Instance.PlaySoundEffect("squeeze", 1f, 0.5f);

                arm.PlayAnimation("2animation", () =>
                {
                    LevelPageManager.Instance.PlayQuanpingsmallParticleAt(currentTarget.position, true);
                    LevelPageManager.Instance.PlayRandomSoundImmediately();
                    tool.drager.BackPosition();

                    tool.RemoveCurrentCollider(() =>
                    {
                        CommonToolLogicManager.Instance.HandleScaleTool(tool.transform, Tools[2].transform);

                        for (int i = 0; i < LotionSlots.Length; i++)
                        {
                            CommonToolLogicManager.Instance.HandleSlotAlphaChange(LotionSlots[i], new Color(1, 1, 1, 0), 1f);
                        }

                        CommonToolLogicManager.Instance.HandleSlotAlphaChange(LotionSlot, Color.white, 1f, () =>
                        {
                            CommonToolLogicManager.Instance.HandleSlotAlphaChange(LotionSlot, new Color(1, 1, 1, 0), 1f);
                        });
                    });
                });
            }, 0.2f, new Vector3(0, 1.2f, 0));
        }

        #endregion

        #region Tool9_Facial

        /// <summary>
        /// Fades the hovered slot in over 0.3 s, returns the tool, enables FacialTouch with a click
        /// tip, then removes the collider. OnFacialTouch continues from the tap.
        /// </summary>
        public void OnTool9FacialHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;

            currentTarget.Find("Arrow").gameObject.SetActive(false);
            tool.drager.OnTweenOverAction += (obj) =>
            {
                tool.SetDragEnable(true);
            };

            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                CommonToolLogicManager.Instance.HandleSlotAlphaChange(currentTarget.parent.GetComponent<Slot>(), Color.white, .3f);
                tool.drager.BackPosition();
                FacialTouch.touchEnable = true;
                LevelPageManager.Instance.uiController.ShowHandClickTip(FacialTouch.transform.position);

                tool.RemoveCurrentCollider(() =>
                {
                });
            });
        }

        /// <summary>
        /// After the tap, the tip hides, facialSlot fades out over 0.3 s, particles play, and
        /// LipstickCheck is enabled, so lipstick follows this step.
        /// </summary>
        public void OnFacialTouch()
        {
            FacialTouch.touchEnable = false;
            LevelPageManager.Instance.uiController.HideHandClickTip();
            CommonToolLogicManager.Instance.HandleSlotAlphaChange(facialSlot, new Color(1, 1, 1, 0), .3f);
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(FacialTouch.transform.position, true);
            LipstickCheck.SetTouchEnable(true);
        }

        #endregion

        #endregion

        /// <summary>
        /// bigArm plays its happy animation while the face closes. Once HideFace finishes its 0.5 s
        /// shrink, large particles play at HandTouch and the finish coroutine starts.
        /// </summary>
        protected override void OnAllToolsDone()
        {
            bigArm.PlayAnimation("3happy_nocloseeye");

            HideFace(() =>
            {
                LevelPageManager.Instance.PlayQuanpingBigParticleAt(HandTouch.transform.position, true);
                StartCoroutine(StartFinishStory());
            });
        }

        /// <summary>
        /// After the _finish check, it waits 1 s. It then hides the book button, collapses
        /// container to scale zero, enables finishStory at scale 1, starts it, and subscribes
        /// OnGameDone to its end.
        /// </summary>
        private IEnumerator StartFinishStory()
        {
            if (_finish)
                yield break;

            _finish = true;
            yield return new WaitForSeconds(1f);


            baseUIController.HideBookBtn();
            container.localScale = Vector3.zero;
            this.finishStory.enabled = true;
            this.finishStory.transform.localScale = Vector3.one;

            finishStory.StartStory();
            finishStory.OnStoryEnd += OnGameDone;
        }

        protected override void OnGameDone()
        {
            base.OnGameDone();
        }
    }

}
