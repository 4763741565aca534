/*
 * Level 3's closing story. StartStory waits 0.2 s and then starts the inherited dialogue
 * coroutine. Every other override only forwards to LevelStoryBase, and the object is kept after
 * the story ends. GameViewController enables it and subscribes OnGameDone to its end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Level3 {
    public class LevelFinishStory: LevelStoryBase
    {
        #region public variable

        #endregion

        #region private variable

        #endregion


        #region populate function

        protected override void Start() {
            base.Start();
        }

        public override void StartStory() {
            base.StartStory();

            // After 0.2 s, StartAnimation goes through ShowArmature to run StartDialogue as a
            // coroutine on this component.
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
            // Runs on this component, so GameViewController must have enabled the story object
            // before StartStory.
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

        /// <summary>
        /// Only base finish handling runs here, so the object stays in the scene after the story
        /// ends.
        /// </summary>
        protected override void OnStoryFinish() {
            base.OnStoryFinish();
        }
        #endregion
    }
}
