/*
 * Level 3's opening story, played by GameViewController.ShowStory. StartStory waits 0.2 s and then
 * runs the inherited dialogue coroutine. Most overrides only forward to LevelStoryBase.
 * OnStoryFinish also destroys the object once the base finish handling is done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Level3 {
    public class LevelStartStory: LevelStoryBase
    {
        #region public variable

        #endregion

        #region private variable

        #endregion


        #region populate function

        protected override void Awake() {
            base.Awake();
        }

        protected override void Start() {
            base.Start();
        }

        public override void StartStory() {
            base.StartStory();

            // After the 0.2 s delay, StartAnimation goes through ShowArmature to start
            // StartDialogue on this component.
            StartCoroutine(DelayCall(0.2f, StartAnimation));
        }

        protected override void ReadData() {
            base.ReadData();
        }

        protected override void OnInteraction(SpriteTouch touch) {
            base.OnInteraction(touch);
        }

        #endregion

        #region private function

        private void StartAnimation() {
            ShowArmature();
        }

        private void ShowArmature() {
            StartCoroutine(StartDialogue());
        }

        #endregion

        #region protected function
        protected override IEnumerator StartDialogue() {
            return base.StartDialogue();
        }

        protected override void CheckRoleAnimation(SoundTimeLinePlayer.TimeLineData data) {
            base.CheckRoleAnimation(data);
        }

        public override void Skip() {
            base.Skip();
        }

        public override void SkipAll() {
            base.SkipAll();
        }

        protected override void OnStoryFinish() {
            base.OnStoryFinish();

            // Destroy comes after base.OnStoryFinish, so the base finish work runs first. Unity
            // removes the object after the current frame's update.
            Destroy(gameObject);
        }
        #endregion
    }
}
