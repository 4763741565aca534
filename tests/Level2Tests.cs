/*
 * Drives level 2, a care and makeup sequence on alisa's enlarged face: hand tap, pimple, cleanser
 * foam, wash, toner, lotion, mask, lipstick, eyeshadow and mascara. Each step array extends the
 * one before through Concat, so a test starting from Eyeshadow replays the whole chain after
 * Begin. Skip and Take over these arrays cut a chain at a known step.
 */
using System.Linq;
using Bone2D;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Game;

namespace Game.Tests
{
    public class Level2Tests
    {
        const string Face = "GameView/Face/bigface/face/slots/";
        const string Bar = "GameUI/FirstBar/";

        static readonly string[] Story = { "wait 8" };
        /// <summary>
        /// The hand tap follows the eight second story, and the one second wait lets the face grow.
        /// </summary>
        static readonly string[] Hand = Story.Concat(new[] { "tap GameView/HandTouch", "wait 1" }).ToArray();
        static readonly string[] Pimple = Hand.Concat(new[] { "drag " + Bar + "HandTool " + Face + "pimple/pimpleTarget", "wait 3" }).ToArray();
        /// <summary>
        /// The number at the end of a rub command is its length in seconds. Half a second on the
        /// Foams parent leaves every foam child active.
        /// </summary>
        static readonly string[] Cleanser = Pimple.Concat(new[] { "rub " + Bar + "CleanserTool GameView/Face/bigface/Foams 0.5", "wait 1.5" }).ToArray();
        static readonly string[] Foam = Cleanser.Concat(new[] { "rub " + Bar + "WashTool GameView/Face/bigface/Foams 0.5", "wait 1.5" }).ToArray();
        static readonly string[] Mask = Foam.Concat(new[]
        {
            "drag " + Bar + "TonerTool " + Face + "water/waterTarget", "wait 3", "drag " + Bar + "LotionTool " + Face + "lotion/lotionTarget", "wait 3",
            "drag " + Bar + "MaskTool " + Face + "facial/facialTarget", "wait 1",
        }).ToArray();
        /// <summary>
        /// Take(Mask.Length + 3) stops after the LipstickTool tap, before choice1. Skip(Mask.Length
        /// + 4) then resumes after that choice with confirm.
        /// </summary>
        static readonly string[] Lipstick = Mask.Concat(new[]
        {
            "tap GameView/FacialTouch", "wait 1", "tap " + Bar + "LipstickTool", "tap GameUI/SecondBar/page0/choice1", "tap GameUI/SecondBar/page0/confirm", "wait 1.5",
            "rub " + Bar + "LipstickTool " + Face + "mouth/lipStickTarget 2", "wait 2",
        }).ToArray();
        static readonly string[] Eyeshadow = Lipstick.Concat(new[]
        {
            "tap " + Bar + "EyeshadowTool", "tap GameUI/SecondBar/page1/choice2", "tap GameUI/SecondBar/page1/confirm", "wait 1.5",
            "drag " + Bar + "EyeshadowTool " + Face + "eyeshadow_1/eyeShadowTarget", "wait 2",
        }).ToArray();

        static bool Touchable(string tool) => Get<UIToolCompleteCheck>(Bar + tool).touchEnable;

        [Fact]
        public void StartOpensTheLockThenTheStoryThatQSkips()
        {
            // At 0.3 seconds the scene lock is up and GameView is still inactive. key Q at about
            // 1.8 seconds follows the second spine, and the hand stays untouchable just after it.
            Begin(2, "wait 0.3");
            Assert.True(Find("GameUI/SceneLock").gameObject.activeSelf);
            Assert.False(Find("GameView").gameObject.activeSelf);
            Run("wait 1.5", "key Q", "wait 0.1");
            Printed("spine alisa 1", "sound Vo/31", "spine alisa 2");
            Assert.False(Get<SpriteTouch>("GameView/HandTouch").touchEnable);
            // After 4.5 more seconds, spine 3 and the water particle stop are logged, and the hand
            // becomes touchable with its tip shown.
            Run("wait 4.5");
            Printed("spine alisa 3", "particle stop Water");
            Assert.True(Get<SpriteTouch>("GameView/HandTouch").touchEnable);
            Assert.True(Find("GameUI/HandClickTip").gameObject.activeSelf);
        }

        [Fact]
        public void TapOnTheHandGrowsTheFace()
        {
            Begin(2, Hand);
            // The face reaches scale 100 and the store and more-game buttons sit at y 5.4. By then
            // three RopeSwing sounds have been logged.
            Assert.Equal(Vector3.one * 100, Find("GameView/Face/bigface").localScale);
            Assert.Equal(5.4f, Find("GameUI/Top/btnStore").position.y, 3);
            Assert.Equal(5.4f, Find("GameUI/Top/btnMoregame").position.y, 3);
            Assert.Equal(3, Count("sound UI/RopeSwing"));
            Assert.False(Find("GameUI/HandClickTip").gameObject.activeSelf);
        }

        [Fact]
        public void HandToolOnThePimple()
        {
            Begin(2, Pimple);
            // Printed needs "slot pimple -1" logged at least twice, once before and once after the
            // pain animation.
            Printed("anim handArm 2animation", "slot pimple -1", "anim face 2Pain", "slot pimple -1", "anim face 4happy2_nocloseeye", "sound Vo/39");
            Assert.True(Touchable("CleanserTool"));
        }

        [Fact]
        public void FoamThenWashThenToner()
        {
            Begin(2, Cleanser);
            Assert.Equal(Vector3.one, Find(Bar + "WashTool").localScale);
            Assert.True(Touchable("WashTool"));
            // GetComponentsInChildren includes the Foams transform itself, hence Skip(1). Passing
            // true includes inactive children too.
            Assert.All(Find("GameView/Face/bigface/Foams").GetComponentsInChildren<Transform>(true).Skip(1), foam => Assert.True(foam.gameObject.activeSelf));
            // Foam.Skip(Cleanser.Length) leaves just the wash rub and its wait.
            Run(Foam.Skip(Cleanser.Length).ToArray());
            Assert.All(Find("GameView/Face/bigface/Foams").GetComponentsInChildren<Transform>(true).Skip(1), foam => Assert.False(foam.gameObject.activeSelf));
            Assert.Equal(Vector3.one, Find(Bar + "TonerTool").localScale);
            Assert.True(Touchable("TonerTool"));
        }

        [Fact]
        public void WashCompletesOnlyWhenTheLastFoamIsGone()
        {
            Begin(2, Cleanser);
            // Rubbing one foam leaves others active and the toner still at zero scale. Only
            // clearing the rest through the parent shows it.
            Run("rub " + Bar + "WashTool GameView/Face/bigface/Foams/foam0 0.5", "wait 1.5");
            Assert.Contains(Find("GameView/Face/bigface/Foams").GetComponentsInChildren<Transform>(true).Skip(1), foam => foam.gameObject.activeSelf);
            Assert.Equal(Vector3.zero, Find(Bar + "TonerTool").localScale);
            Run("rub " + Bar + "WashTool GameView/Face/bigface/Foams 0.5", "wait 1.5");
            Assert.Equal(Vector3.one, Find(Bar + "TonerTool").localScale);
        }

        [Fact]
        public void TonerLotionAndMask()
        {
            Begin(2, Mask);
            Printed("anim TonerArm 2animation", "anim LotionArm 2animation");
            // Toner and lotion leave every water slot fully transparent. The mask slot is opaque,
            // and lipstick stays locked until the facial is tapped away.
            Assert.All(Get<Level2.GameViewController>("GameView").WaterSlots, slot => Assert.Equal(0f, slot.color.a));
            Assert.Equal(1f, Get<Slot>(Face + "facial").color.a);
            Assert.True(Get<SpriteTouch>("GameView/FacialTouch").touchEnable);
            Assert.False(Touchable("LipstickTool"));
            Run("tap GameView/FacialTouch", "wait 1");
            Assert.Equal(0f, Get<Slot>(Face + "facial").color.a);
            Assert.True(Touchable("LipstickTool"));
        }

        [Fact]
        public void LipstickChoiceAndRub()
        {
            Begin(2, Lipstick.Take(Mask.Length + 3).ToArray());
            Run("wait 0.5");
            Assert.True(Find("GameUI/SecondBar/page0").gameObject.activeSelf);
            Assert.Equal(0f, Get<Slot>(Face + "mouth").color.a);
            Run("tap GameUI/SecondBar/page0/choice1");
            // Choosing logs "slot mouth 3" twice and changes the tool's display sprite, but the
            // mouth slot shows only after the rub.
            Assert.Equal(2, Count("slot mouth 3"));
            Assert.Equal("swatch/OnChangeLipstick1", Get<Image>(Bar + "LipstickTool/Display").sprite.name);
            Run(Lipstick.Skip(Mask.Length + 4).ToArray());
            Assert.Equal(1f, Get<Slot>(Face + "mouth").color.a);
            Assert.Equal(1, Count("sound Vo/42"));
            Assert.True(Touchable("EyeshadowTool"));
        }

        [Fact]
        public void SecondLipstickNeitherSpeaksNorUnlocksAgain()
        {
            Begin(2, Lipstick);
            // After the EyeshadowTool tap and a second lipstick rub, Vo/42 is still logged once
            // and EyeshadowTool reads untouchable.
            Run("tap " + Bar + "EyeshadowTool", "rub " + Bar + "LipstickTool " + Face + "mouth/lipStickTarget 1", "wait 2");
            Assert.Equal(1, Count("sound Vo/42"));
            Assert.False(Touchable("EyeshadowTool"));
        }

        [Fact]
        public void EyeshadowChoiceAndDrag()
        {
            Begin(2, Eyeshadow);
            // choice2 logs eyeshadow slot 2 twice. A second drag does not repeat Vo/46.
            Printed("slot eyeshadow_1 2", "slot eyeshadow_1 2", "sound Vo/46");
            Assert.True(Touchable("MascaraTool"));
            Run("drag " + Bar + "EyeshadowTool " + Face + "eyeshadow_1/eyeShadowTarget", "wait 2");
            Assert.Equal(1, Count("sound Vo/46"));
        }

        [Fact]
        public void MascaraEndsTheLevel()
        {
            Begin(2, Eyeshadow);
            Run("tap " + Bar + "MascaraTool", "tap GameUI/SecondBar/page2/choice0", "tap GameUI/SecondBar/page2/confirm", "wait 1.5",
                "rub " + Bar + "MascaraTool " + Face + "eyelash/eyeLashTarget 2", "wait 2.5");
            // The mascara rub ends the play: the eyelash slot is logged twice, then the happy
            // animation and particle play, and the face is scaled back to zero.
            Printed("slot eyelash 1", "slot eyelash 1", "anim Lv2_alisa 3happy_nocloseeye", "particle quanpingBig");
            Assert.Equal(Vector3.zero, Find("GameView/Face/bigface").localScale);
            Run("wait 6");
            // Six more seconds bring spine 50 and the level-done line.
            Printed("spine alisa 50", "level 2 done");
        }

        [Fact]
        public void KeyATwiceStartsTheClosingStoryOnce()
        {
            Begin(2, Hand);
            // A second A press 0.2 seconds later must not restart the ending, so spine 50 and the
            // done line are each counted once.
            Run("key A", "wait 0.2", "key A", "wait 7");
            Assert.Equal(1, Count("spine alisa 50"));
            Assert.Equal(1, Count("level 2 done"));
        }
    }
}
