/*
 * Tests of the level 4 running stage. Each fact starts level 4 with a shared step script, then
 * adds joystick, tap and wait steps and checks the cat, the camera, the progress bar, the hints,
 * NPC spawns and the replay popup. The step arrays build on each other: ToJumpHint is the prefix
 * of both OverTheGap and Fallen, so changing its timing moves every test that starts from them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Game;

namespace Game.Tests
{
    public class Level4Tests
    {
        /// <summary>
        /// Path prefix for objects under the run controller, joined with child names in Find and
        /// Get calls.
        /// </summary>
        const string Run4 = "GameView/RunController/";
        /// <summary>
        /// A complete tap step on the jump button, passed straight to Run.
        /// </summary>
        const string Jump = "tap GameView/RunController/MoveTouchGroup/JumpBtn";
        /// <summary>
        /// Prefix for the buttons of the replay popup clone that appears after a fall.
        /// </summary>
        const string Popup = "GameUI/GameReplayPopUp(Clone)/";

        /// <summary>
        /// Gives the level two seconds to start before any input.
        /// </summary>
        static readonly string[] Started = { "wait 2" };
        /// <summary>Past the move hint and the first NPC, to the jump hint at x 10.</summary>
        static readonly string[] ToJumpHint = { "wait 2", "joy 1 3.7", "wait 1" };
        /// <summary>
        /// From the jump hint, this moves briefly, jumps and keeps moving so the cat clears the
        /// gap; SixRescuesEndTheRun counts its rescues from this landing.
        /// </summary>
        static readonly string[] OverTheGap = ToJumpHint.Concat(new[] { "joy 1 0.45", Jump, "joy 1 0.6", "wait 0.5" }).ToArray();
        /// <summary>
        /// One more second of movement past the jump hint without jumping drops the cat, so the
        /// replay popup exists for RewardedVideoEndsTheRun.
        /// </summary>
        static readonly string[] Fallen = ToJumpHint.Concat(new[] { "joy 1 1", "wait 1" }).ToArray();

        /// <summary>
        /// Find runs on every access, so each assert reads the cat's current transform.
        /// </summary>
        static Transform Cat => Find(Run4 + "cat");

        [Fact]
        public void RunStartsWithTheProgressBarAndWord()
        {
            // At 2.2 seconds the progress bar and the word are at full scale; 1.5 seconds later
            // the word has shrunk to zero.
            Begin(4, "wait 2.2");
            Assert.Equal(1f, Find(Run4 + "Progress").localScale.y);
            Assert.Equal(Vector3.one, Find(Run4 + "Word").localScale);
            Run("wait 1.5");
            Assert.Equal(Vector3.zero, Find(Run4 + "Word").localScale);
        }

        [Fact]
        public void JoystickRunsTheCatAndTheCameraFollows()
        {
            Begin(4, ToJumpHint);
            Printed("spine CatArm runR", "music run", "music stop run", "spine CatArm standbyR");
            // After 3.7 seconds of joystick the cat stands between x 9 and 9.5, just short of the
            // jump hint, and the camera is within half a unit of it.
            Assert.InRange(Cat.position.x, 9f, 9.5f);
            Assert.InRange(Find("MainCamera").position.x, Cat.position.x - 0.5f, Cat.position.x + 0.5f);
            // Two taps 0.2 seconds apart make a double jump; the run ends with the fall-down
            // animation at y -1.66, the same ground height the replay test expects.
            Run(Jump, "wait 0.2", Jump, "wait 2");
            Printed("sound swipe_one", "spine CatArm jumpR1", "sound swipe_two", "spine CatArm jumpR2-1", "spine CatArm jumpRfalldown");
            Assert.Equal(-1.66f, Cat.position.y, 3);
        }

        [Fact]
        public void ThirdJumpDoesNothingUntilLanding()
        {
            Begin(4, Started);
            // Of three quick taps, only the first two play a swipe sound, because the third comes
            // while the cat is airborne; after landing, a new pair brings each count to 2.
            Run(Jump, Jump, Jump, "wait 2");
            Assert.Equal(1, Count("sound swipe_one"));
            Assert.Equal(1, Count("sound swipe_two"));
            Run(Jump, Jump, "wait 2");
            Assert.Equal(2, Count("sound swipe_one"));
            Assert.Equal(2, Count("sound swipe_two"));
        }

        [Fact]
        public void HintsFreezeTheCatOnceEach()
        {
            Begin(4, Started);
            // Half a second of input reaches the move hint; the next 0.4 seconds of input leave
            // the cat's x unchanged while HandTip shows at y -4.
            Run("joy 1 0.5");
            float frozenAt = Cat.position.x;
            Assert.True(Find("GameUI/HandTip").gameObject.activeSelf);
            Assert.Equal(-4f, Find("GameUI/HandTip").position.y);
            Run("joy 1 0.4");
            Assert.Equal(frozenAt, Cat.position.x);
            // Three more seconds reach the jump hint at (7, -4); after it the cat moves past x 10,
            // and two quanpingsmall particles mean each hint fired once.
            Run("joy 1 3");
            Assert.True(Find("GameUI/HandClickTip").gameObject.activeSelf);
            Assert.Equal(new Vector3(7, -4), Find("GameUI/HandClickTip").position);
            Run("wait 1", "joy 1 0.3");
            Assert.True(Cat.position.x > 10f);
            Assert.Equal(2, Count("particle quanpingsmall"));
        }

        [Fact]
        public void FreedNpcSpawnsExactlyOneNext()
        {
            Begin(4, ToJumpHint);
            Printed("sound bubble_break", "anim npc free");
            // Only clones named NPC(Clone) are counted, leaving out NPCs already in the scene; one
            // rescue gives one spawn at local x 24 and a bar at 1/6.
            var spawned = Find(Run4 + "NPCGroup").GetComponentsInChildren<NPCController>().Where(n => n.name == "NPC(Clone)").ToArray();
            Assert.Single(spawned);
            Assert.Equal(24f, spawned[0].transform.localPosition.x);
            Assert.Equal(1f / 6, Get<Image>(Run4 + "Progress/Bar").fillAmount, 3);
        }

        [Fact]
        public void SixRescuesEndTheRun()
        {
            Begin(4, OverTheGap);
            // After 6.5 more seconds the bar reads 0.5, three of six rescues, with bg0 at x 72.4
            // and the level not yet done.
            Run("joy 1 6.5");
            Assert.Equal(0.5f, Get<Image>(Run4 + "Progress/Bar").fillAmount, 3);
            Assert.Equal(72.4f, Find(Run4 + "bg0").position.x, 3);
            Assert.Equal(0, Count("level 4 done"));
            // Thirteen more seconds finish all six rescues: full bar, six bubble breaks,
            // level_done_4 saved as 1 and the camera back at x 0.
            Run("joy 1 13");
            Assert.Equal(1f, Get<Image>(Run4 + "Progress/Bar").fillAmount, 3);
            Assert.Equal(6, Count("sound bubble_break"));
            Printed("level 4 done");
            Assert.Equal(1, PlayerPrefs.GetInt("level_done_4"));
            Assert.Equal(0f, Find("MainCamera").position.x);
            // Running and jumping after the end adds no rescue and no second done event.
            Run("joy 1 10", Jump, "joy 1 5");
            Assert.Equal(6, Count("sound bubble_break"));
            Assert.Equal(1, Count("level 4 done"));
            Assert.Equal(1f, Get<Image>(Run4 + "Progress/Bar").fillAmount, 3);
        }

        [Fact]
        public void FallOpensTheReplayPopupAndReplayPutsTheCatBack()
        {
            Begin(4, ToJumpHint);
            // 0.6 seconds past the hint the cat is dropping between y -3 and -1.7, then falls
            // below -10 and the fail sound plays.
            Run("joy 1 0.6");
            Assert.InRange(Cat.position.y, -3f, -1.7f);
            Run("joy 1 0.4", "wait 1");
            Assert.True(Cat.position.y < -10);
            float x = Cat.position.x;
            Printed("sound game_fail");
            // The rewarded video has not been marked as rewarded, so tapping VideoBtn leaves the
            // popup open.
            Run("tap " + Popup + "VideoBtn");
            Assert.NotNull(Find("GameUI/GameReplayPopUp(Clone)"));
            // Replay closes the popup, and Find then throws ArgumentException; the mask is over
            // 0.8 opaque, and 0.2 seconds later the cat is at ground height 6 units left of where
            // it fell.
            Run("tap " + Popup + "ReplayBtn", "wait 0.4");
            Assert.Throws<System.ArgumentException>(() => Find("GameUI/GameReplayPopUp(Clone)"));
            Assert.True(Get<Image>("GameView/Mask").color.a > 0.8f);
            Run("wait 0.2");
            Assert.Equal(new Vector3(x - 6, -1.66f), Cat.position);
            // The mask then fades fully out, the cat moves again and the level is still not done.
            Run("wait 0.6", "joy 1 0.3");
            Assert.Equal(0f, Get<Image>("GameView/Mask").color.a);
            Assert.True(Cat.position.x > x - 6);
            Assert.Equal(0, Count("level 4 done"));
        }

        [Fact]
        public void RewardedVideoEndsTheRun()
        {
            Begin(4, Fallen);
            // With the reward granted, VideoBtn closes the popup and finishes the level.
            Ads.RewardedVideo.SetRewardedForTest(true);
            Run("tap " + Popup + "VideoBtn");
            Assert.Throws<System.ArgumentException>(() => Find("GameUI/GameReplayPopUp(Clone)"));
            Printed("level 4 done");
        }
    }
}
