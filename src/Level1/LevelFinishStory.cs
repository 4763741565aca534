/*
 * Plays the closing story of the level. At Start it sets animation 25 on track 0 without looping
 * and sets timeScale to 0, so the armature holds that pose until the story plays. StartStory waits
 * 0.2 seconds, then runs StartDialogue as a coroutine through StartAnimation and ShowArmature. The
 * remaining overrides only defer to LevelStoryBase.
 */
using Bone2D;
using SoundTimeLinePlayer;
using System.Collections;
using UnityEngine.Events;

namespace Level1
{
    public class LevelFinishStory : LevelStoryBase
    {

        protected override void Start()
        {
            base.Start();
            mainSkAnimation.state.SetAnimation(0, "25", false);
            mainSkAnimation.timeScale = 0;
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
        }
    }
}
