/*
 * Plays the opening story. StartStory waits 0.2 seconds, then runs StartDialogue as a coroutine
 * through StartAnimation and ShowArmature. The other overrides defer to LevelStoryBase.
 */
using Bone2D;
using SoundTimeLinePlayer;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Level1
{
    public class LevelStartStory : LevelStoryBase
    {

        protected override void Start()
        {
            base.Start();
        }

        public override void StartStory()
        {
            base.StartStory();

            StartCoroutine(DelayCall(0.2f, StartAnimation));
        }


        protected override void ReadData()
        {
            base.ReadData();
        }

        protected override void OnInteraction(SpriteTouch touch)
        {
            base.OnInteraction(touch);
        }
        void StartAnimation()
        {
            ShowArmature();
        }

        void ShowArmature()
        {
            StartCoroutine(StartDialogue());
        }

        protected override IEnumerator StartDialogue()
        {
            return base.StartDialogue();
        }

        protected override void CheckRoleAnimation(TimeLineData data)
        {
            base.CheckRoleAnimation(data);
        }

        public override void Skip()
        {
            base.Skip();
        }

        public override void SkipAll()
        {
            base.SkipAll();
        }

        protected override void OnStoryFinish()
        {
            base.OnStoryFinish();
            // The story object is destroyed once the base finish logic has run, so it cannot be
            // started again in this scene.
            Destroy(gameObject);
        }
    }
}
