/*
 * Runs level 3's play area. Awake looks up armature slots and touch areas by child path, and Start
 * wires the touch callbacks. Five tool steps (glass with fish, petals, mask, towel, nail) change
 * slot display indexes and call SetToolDone. The mask and nail steps open popups that report back
 * through MaskFinish and NailFinish. After the first finished mask, a fish touch clears the glass,
 * fish and petals and enables a face touch, which fades the mask and marks the mask tool done.
 * When all tools are done, or A is pressed, the finish story plays at most once.
 */
using System.Collections;
using System.Collections.Generic;
using Bone2D;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace Level3
{
    public class GameViewController : BaseGameViewController
    {
        #region public variable
        /// <summary>
        /// ShowGlass sets all of these to display index 0 and OnFishTouch sets them to -1. Every
        /// element must be assigned, or those loops throw.
        /// </summary>
        public Slot[] GlassSlots = new Slot[4];
        #endregion

        #region private variable
        [Space]
        public LevelStartStory startStory;
        public LevelFinishStory finishStory;
        /// <summary>
        /// Touch areas found under the armature in Awake. Each is enabled only at its step in the
        /// mask chain and disabled again when tapped.
        /// </summary>
        private SpriteTouch FishTouch;
        private SpriteTouch FacialTouch;
        private Slot fishSlot1;
        private Slot fishSlot2;
        private Slot petalSlot1;
        private Slot petalSlot2;
        private Slot maskSlot;
        private Slot waterSlot1;
        private Slot waterSlot2;
        private Slot nailSlot1;
        private Slot nailSlot2;
        /// <summary>
        /// Lets MaskFinish enable the fish touch and its hint only for the first finished mask.
        /// </summary>
        private bool needShowGlass = true;
        /// <summary>
        /// Set at the start of StartFinishStory so the finish story begins at most once.
        /// </summary>
        private bool _finish = false;
        #endregion

        #region public function

        /// <summary>
        /// The end handler is attached after StartStory. LevelStartStory begins its dialogue only
        /// after a 0.2 s delay.
        /// </summary>
        public void ShowStory(System.Action callBack) {
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            startStory.StartStory();
            startStory.OnStoryEnd += () => { callBack(); };
        }

        #endregion

        #region populate function

        /// <summary>
        /// Transform.Find returns null for a missing path, and the GetComponent call on it then
        /// throws. The armature must therefore contain every listed child. These lookups must
        /// finish before Start adds the touch listeners.
        /// </summary>
        private void Awake() {
            FishTouch = mainArmature.transform.Find("fishTouch").GetComponent<SpriteTouch>();
            fishSlot1 = mainArmature.transform.Find("slots/fish_1").GetComponent<Slot>();
            fishSlot2 = mainArmature.transform.Find("slots/fish_2").GetComponent<Slot>();
            waterSlot1 = mainArmature.transform.Find("slots/water_on1").GetComponent<Slot>();
            waterSlot2 = mainArmature.transform.Find("slots/water_on2").GetComponent<Slot>();
            petalSlot1 = mainArmature.transform.Find("slots/petal_front").GetComponent<Slot>();
            petalSlot2 = mainArmature.transform.Find("slots/petal_back").GetComponent<Slot>();
            maskSlot = mainArmature.transform.Find("slots/mask_face").GetComponent<Slot>();
            FacialTouch = mainArmature.transform.Find("facialTouch").GetComponent<SpriteTouch>();
            nailSlot1 = mainArmature.transform.Find("slots/nailR").GetComponent<Slot>();
            nailSlot2 = mainArmature.transform.Find("slots/nailL").GetComponent<Slot>();
        }

        protected override void Start() {
            base.Start();
            FishTouch.onDown.AddListener(OnFishTouch);
            FacialTouch.onDown.AddListener(OnFacialTouch);
        }

        /// <summary>
        /// Pressing A jumps straight to the finish sequence. The _finish guard keeps repeated
        /// presses from restarting it.
        /// </summary>
        private void Update() {
            if (Input.GetKeyDown(KeyCode.A)) { OnAllToolsDone(); }
        }

        protected override void PreLoadComplete() {
            base.PreLoadComplete();
        }

        #endregion

        #region private function

        /// <summary>
        /// Only the container moves: it scales to 1.5 and shifts over 0.4 s. The background is left
        /// as is.
        /// </summary>
        public void ZoomInBody() {
            container.DOScale(1.5f, 0.4f).SetEase(Ease.InOutSine);
            container.DOLocalMove(new Vector3(-0.31f, 2.64f, 0), 0.4f).SetEase(Ease.InOutSine);
        }

        /// <summary>
        /// Over 2 s the container goes to scale 1.3 at (0.2, -0.5) while the background goes to 1.2
        /// at (0.2, 0.5). The callback is tied only to the container's move finishing.
        /// </summary>
        public void ZoomInHead(System.Action callback=null) {
            var during = 2f;
            Ease ease = Ease.OutSine;
            container.DOScale(1.3f, during).SetEase(ease);
            container.DOLocalMove(new Vector3(0.2f, -0.5f, 0), during).SetEase(ease).OnComplete(()=>{
                if(callback!=null)
                    callback();
            });

            bg.DOScale(1.2f, during).SetEase(ease);
            bg.DOLocalMove(new Vector3(0.2f, 0.5f, 0), during).SetEase(ease);
        }

        /// <summary>
        /// Returns both container and background to scale 1 at the origin over 1.2 s, undoing
        /// either zoom-in.
        /// </summary>
        public void ZoomOut(System.Action callback=null) {
            var during = 1.2f;
            Ease ease = Ease.OutSine;
            container.DOScale(1f, during).SetEase(ease);
            container.DOLocalMove(new Vector3(0, 0, 0), during).SetEase(ease).OnComplete(()=>{
                if (callback != null)
                    callback();
            });

            bg.DOScale(1f, during).SetEase(ease);
            bg.DOLocalMove(new Vector3(0, 0, 0), during).SetEase(ease);
        }


        private void ShowMainArmature() {
        }

        #endregion

        #region protected function
        /// <summary>
        /// Hides the target's arrow and shows the left block layer, which OnFishConfirmed lifts
        /// again. After the tool reaches its target, the glass appears, the tool's current collider
        /// is removed, the tool returns, and second bar 0 opens.
        /// </summary>
        public void OnTool1GlassHover(CollisionTriggerTool tool)
        {
            Transform target = tool.currentCollider.transform;
            target.Find("Arrow").gameObject.SetActive(false);
            ShowLeftBlockLayer(true);
            AudioManager.Instance.PlaySoundEffect("drop");
            // Each run of this hover adds another handler that re-enables dragging when the return
            // tween ends.
            tool.drager.OnTweenOverAction += delegate (UGUIDrag obj)
            {
                tool.SetDragEnable(true);
            };
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                AudioManager.Instance.PlaySoundEffect("Vo/57", 1f, 1.9f);
                ShowGlass();
                tool.RemoveCurrentCollider(()=> { }, true);
                tool.drager.BackPosition();
                LevelPageManager.Instance.uiController.ShowSecondBar(0);
            });
        }

        private void ShowGlass()
        {
            for(var i = 0; i < GlassSlots.Length; i ++)
            {
                GlassSlots[i].displayIndex = 0;
            }
        }

        public void OnChangeFish(GameObject go)
        {
            // The clicked item's sibling index becomes the display index of both fish slots. For
            // example, the third child gives 2, so the item order under its parent must match the
            // slots' display order.
            var index = go.GetIndexInParent();
            fishSlot1.displayIndex = index;
            fishSlot2.displayIndex = index;
            LevelPageManager.Instance.PlayRandomSoundImmediately();
        }

        public void OnFishConfirmed()
        {
            ShowLeftBlockLayer(false);
            AudioManager.Instance.PlaySoundEffect("Sounds/drop_fish");
            SetToolDone("GlassTool", true , true , 0f ,true);
        }

        /// <summary>
        /// Same flow as the glass hover without the glass or voice line. It opens second bar 1, and
        /// OnFlowerConfirmed later lifts the block layer.
        /// </summary>
        public void OnTool2PetalHover(CollisionTriggerTool tool)
        {
            Transform target = tool.currentCollider.transform;
            target.Find("Arrow").gameObject.SetActive(false);
            ShowLeftBlockLayer(true);
            AudioManager.Instance.PlaySoundEffect("drop");
            tool.drager.OnTweenOverAction += delegate (UGUIDrag obj)
            {
                tool.SetDragEnable(true);
            };
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () => {
                tool.RemoveCurrentCollider(() => { }, true);
                tool.drager.BackPosition();
                LevelPageManager.Instance.uiController.ShowSecondBar(1);
            });
        }

        /// <summary>
        /// As with fish, the sibling index picks the display index for both petal slots.
        /// </summary>
        public void OnChangeFlower(GameObject go)
        {
            var index = go.GetIndexInParent();
            petalSlot1.displayIndex = index;
            petalSlot2.displayIndex = index;
            LevelPageManager.Instance.PlayRandomSoundImmediately();
        }

        public void OnFlowerConfirmed()
        {
            ShowLeftBlockLayer(false);
            SetToolDone("PetalTool", true, true, 0f, true);
        }

        public void OnTool3MaskHover(CollisionTriggerTool tool)
        {
            
        }

        /// <summary>
        /// Opens MaskPopup anchored at the tool. Closing it calls MaskFinish with whether the
        /// popup's steps were completed.
        /// </summary>
        public void OnTool3MaskClick(CollisionTriggerTool tool)
        {
            AudioManager.Instance.PlaySoundEffect("Vo/58");
            AudioManager.Instance.PlaySoundEffect("Vo/59" , 1f , 1.5f);
            LevelPageManager.Instance.uiController.ShowSecondPopup<MaskPopup>("MaskPopup" , tool.transform);
        }

        /// <summary>
        /// A false result changes nothing. A true one sets the mask slot to display 0. The first
        /// time, it also enables the fish touch and points the hand tip at it.
        /// </summary>
        public void MaskFinish(bool isFinish)
        {
            if (isFinish)
            {
                maskSlot.displayIndex = 0;
                if (needShowGlass)
                {
                    FishTouch.touchEnable = true;
                    LevelPageManager.Instance.uiController.ShowHandClickTip(FishTouch.transform.position);
                    needShowGlass = false;
                }
            }
        }

        /// <summary>
        /// Shows water display 0, sets the glass, fish and petal slots to -1, and hands the player
        /// on to the face touch with a new hint.
        /// </summary>
        public void OnFishTouch()
        {
            FishTouch.touchEnable = false;
            LevelPageManager.Instance.uiController.HideHandClickTip();
            waterSlot1.displayIndex = 0;
            waterSlot2.displayIndex = 0;
            for(var i = 0; i < GlassSlots.Length; i ++)
            {
                GlassSlots[i].displayIndex = -1;
            }
            fishSlot1.displayIndex = -1;
            fishSlot2.displayIndex = -1;
            petalSlot1.displayIndex = -1;
            petalSlot2.displayIndex = -1;
            FacialTouch.touchEnable = true;
            LevelPageManager.Instance.uiController.ShowHandClickTip(FacialTouch.transform.position);
        }

        public void OnFacialTouch()
        {
            FacialTouch.touchEnable = false;
            LevelPageManager.Instance.uiController.HideHandClickTip();
            // The mask slot fades to clear over 0.3 s. MaskTool is only marked done here, at the
            // end of the popup, fish and face chain.
            CommonToolLogicManager.Instance.HandleSlotAlphaChange(maskSlot, Color.clear , 0.3f);
            SetToolDone("MaskTool", true, true, 0f, true);
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(FacialTouch.transform.position);
        }

        public void OnTool4TowelHover(CollisionTriggerTool tool)
        {
            Transform target = tool.currentCollider.transform;
            target.Find("Arrow").gameObject.SetActive(false);
            tool.drager.OnTweenOverAction += delegate (UGUIDrag obj)
            {
                tool.SetDragEnable(true);
            };
            // If the tool's UIToolCompleteCheck already reports Complete, the erase callback
            // returns before the voice line and SetToolDone.
            CommonToolLogicManager.Instance.HandleEraseSlot (tool , () => {
                if (tool.GetComponent<UIToolCompleteCheck>().Complete)
                    return;
                AudioManager.Instance.PlaySoundEffect("Vo/63");
                SetToolDone("TowelTool", true, true, 0f, true);
            });
        }

        public void OnTool5NailHover(CollisionTriggerTool tool)
        {
            
        }

        public void OnTool5NailClick(CollisionTriggerTool tool)
        {
            AudioManager.Instance.PlaySoundEffect("Vo/64");
            AudioManager.Instance.PlaySoundEffect("Vo/65", 1f, 2.8f);
            LevelPageManager.Instance.uiController.ShowSecondPopup<NailPopup>("NailPopup", tool.transform);
        }

        /// <summary>
        /// For a true result, the nail index chosen in the popup goes to both nail slots and
        /// particles play. SetToolDone runs 0.7 s later, with the left block layer shown in the
        /// meantime.
        /// </summary>
        public void NailFinish(bool isFinish, int nailIndex)
        {
            if (isFinish)
            {
                ShowLeftBlockLayer(true);
                StartCoroutine(DelayCallBack(0.7f, () => {
                    SetToolDone("NailTool", true, true, 0f, true);
                }));
                nailSlot1.displayIndex = nailIndex;
                nailSlot2.displayIndex = nailIndex;
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(nailSlot1.transform.position);
                LevelPageManager.Instance.PlayQuanpingBigParticleAt(bg.position);
            }
        }

        protected override void OnAllToolsDone()
        {
            StartCoroutine(StartFinishStory());
        }

        /// <summary>
        /// _finish is set before the 0.7 s wait, so a second call during the wait exits at once.
        /// The story is enabled and forced to scale one before StartStory.
        /// </summary>
        private IEnumerator StartFinishStory()
        {
            if (_finish)
                yield break;

            _finish = true;
            LevelPageManager.Instance.uiController.HideFirstBar();
            baseUIController.HideBookBtn();
            yield return new WaitForSeconds(0.7f);
            finishStory.enabled = true;
            finishStory.transform.localScale = Vector3.one;
            finishStory.StartStory();
            finishStory.OnStoryEnd += OnGameDone;
            // Background music switches only for the callback whose second argument equals "74".
            finishStory.OnPlayAnimationCallBack += (arg1, arg2)=>
            {
                if (arg2.Equals("74"))
                {
                    PlayBgMusicGently("BGM/LV3_suspicious", true);
                }
            };
        }

        protected override void OnGameDone()
        {
            base.OnGameDone();
        }
        #endregion
    }
}
