/*
 * Drives level 1 with host commands and checks scene state and logged lines. It covers the opening
 * story, the cloth, dress, shoe and ball tools dropped on emma's targets, and the ball popup's
 * tape, rope, scissor, comb and spray steps. It also covers the dance and the A-key ending that
 * saves the level. Step arrays such as DressedUp are replayed in full or as prefixes after Begin,
 * so each test reaches its starting state by playing it.
 */
using System.Linq;
using Bone2D;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Game;

namespace Game.Tests
{
    public class Level1Tests
    {
        const string Emma = "GameView/Container/emma/";
        const string Popup = "GameUI/BallPopup(Clone)/";
        const string DanceButton = "GameView/Dance/BtnGroup/btn(Clone)/touch";

        /// <summary>
        /// Eight seconds is enough for the opening: the first test finds the bar still at zero
        /// scale after five seconds and at full scale after eight.
        /// </summary>
        static readonly string[] Story = { "wait 8" };

        /// <summary>
        /// Each dress-up step is a drag onto emma's target, a confirm tap on the matching SecondBar
        /// page and a one second wait. Take(4) stops after the cloth step and Take(7) after the
        /// dress step, which is where the dress and shoe tests start. The ball step has no confirm.
        /// </summary>
        static readonly string[] DressedUp =
        {
            "wait 8",
            "drag GameUI/FirstBar/ClothTool " + Emma + "ClothTarget", "tap GameUI/SecondBar/page0/confirm", "wait 1",
            "drag GameUI/FirstBar/DressTool " + Emma + "DressTarget", "tap GameUI/SecondBar/page1/confirm", "wait 1",
            "drag GameUI/FirstBar/ShoeTool " + Emma + "ShoeTarget", "tap GameUI/SecondBar/page2/confirm", "wait 1",
            "drag GameUI/FirstBar/BallTool " + Emma + "BallTarget", "wait 1",
        };

        static bool Complete(string tool) => Get<UIToolCompleteCheck>("GameUI/FirstBar/" + tool).Complete;

        [Fact]
        public void StartPlaysTheStoryThenShowsTheBarAndMusic()
        {
            Begin(1);
            Assert.True(Find("GameUI/BlockLayer2").gameObject.activeSelf);
            Assert.False(Find("GameUI/SceneLock").gameObject.activeSelf);
            Run("wait 5");
            Assert.False(Find("GameUI/BlockLayer2").gameObject.activeSelf);
            // Between five and eight seconds the block layer is already gone while the bar is
            // still at zero scale.
            Assert.Equal(Vector3.zero, Find("GameUI/FirstBar").localScale);
            Run("wait 3");
            // Other lines may come between these, so only the relative order of the story sounds,
            // the spine tracks and the game music is pinned.
            Printed("sound UI/RopeSwing", "spine emma 1", "sound Vo/01", "spine emma 3", "sound Vo/03", "music BGM/LV1_game");
            Assert.Equal(Vector3.one, Find("GameUI/FirstBar").localScale);
            Assert.Equal(Vector3.one, Find("GameUI/BookBtn").localScale);
        }

        [Fact]
        public void ClothesChoiceAndConfirm()
        {
            Begin(1, Story);
            Run("drag GameUI/FirstBar/ClothTool " + Emma + "ClothTarget");
            // A drop on the right target hides the arrow, raises the left block layer and opens
            // page0 before any choice is made.
            Assert.False(Find(Emma + "ClothTarget/Arrow").gameObject.activeSelf);
            Assert.True(Find("GameUI/LeftBlockLayer").gameObject.activeSelf);
            Assert.True(Find("GameUI/SecondBar/page0").gameObject.activeSelf);
            Run("tap GameUI/SecondBar/page0/choice2", "tap GameUI/SecondBar/page0/confirm", "wait 1.5");
            // Each choice shows as its index plus one, so choice2 sets clothes slot 3. The
            // particle and voice line appear only after confirm and the wait.
            Printed("slot clothes_0 3", "slot sleeveL_0 2", "slot sleeveL_1_2 1", "slot sleeveR_0 2", "slot sleeveR_1_2 1", "particle quanpingBig", "sound Vo/13");
            Assert.True(Complete("ClothTool"));
            Assert.False(Find("GameUI/LeftBlockLayer").gameObject.activeSelf);
            // Confirming unlocks the next bar tool, here DressTool.
            Assert.True(Get<UIToolCompleteCheck>("GameUI/FirstBar/DressTool").touchEnable);
        }

        [Fact]
        public void DressChoiceAndConfirm()
        {
            // The first four DressedUp steps finish the cloth tool, which is what makes DressTool
            // touchable here.
            Begin(1, DressedUp.Take(4).ToArray());
            Run("drag GameUI/FirstBar/DressTool " + Emma + "DressTarget", "tap GameUI/SecondBar/page1/choice1", "tap GameUI/SecondBar/page1/confirm", "wait 1.5");
            // choice1 gives dress slot 2, following the same index plus one rule.
            Printed("slot dress_0 2", "sound Vo/15");
            Assert.True(Complete("DressTool"));
            Assert.True(Get<UIToolCompleteCheck>("GameUI/FirstBar/ShoeTool").touchEnable);
        }

        [Fact]
        public void ShoesChoiceAndConfirm()
        {
            Begin(1, DressedUp.Take(7).ToArray());
            Run("drag GameUI/FirstBar/ShoeTool " + Emma + "ShoeTarget", "tap GameUI/SecondBar/page2/choice2", "tap GameUI/SecondBar/page2/confirm", "wait 1.5");
            // Both shoe slots take the same value: choice2 gives 3 for left and right.
            Printed("slot shoesL_0 3", "slot shoesR_0 3", "sound Vo/17");
            Assert.True(Complete("ShoeTool"));
        }

        [Fact]
        public void SleevesShowOnlyForTheFirstAndThirdClothes()
        {
            Begin(1, Story);
            Run("drag GameUI/FirstBar/ClothTool " + Emma + "ClothTarget", "tap GameUI/SecondBar/page0/choice0");
            // choice0 shows the sleeves at 1 and 0, choice1 hides all four with -1, and choice2
            // brings them back at 2 and 1. Each Printed call searches the whole log again from its
            // start.
            Printed("slot clothes_0 1", "slot sleeveL_0 1", "slot sleeveL_1_2 0", "slot sleeveR_0 1", "slot sleeveR_1_2 0");
            Run("tap GameUI/SecondBar/page0/choice1");
            Printed("slot clothes_0 2", "slot sleeveL_0 -1", "slot sleeveL_1_2 -1", "slot sleeveR_0 -1", "slot sleeveR_1_2 -1");
            Run("tap GameUI/SecondBar/page0/choice2");
            Printed("slot clothes_0 3", "slot sleeveL_0 2", "slot sleeveL_1_2 1");
        }

        [Fact]
        public void ToolDroppedAwayGoesHomeAndChangesNothing()
        {
            Begin(1, Story);
            Run("drag GameUI/FirstBar/ClothTool " + Emma + "DressTarget", "wait 0.5");
            // Dropped on the wrong target, ClothTool returns to its bar position (-8.5, 4) within
            // half a second. The arrow stays and SecondBar keeps zero scale.
            Assert.Equal(new Vector3(-8.5f, 4), Find("GameUI/FirstBar/ClothTool").position);
            Assert.True(Find(Emma + "ClothTarget/Arrow").gameObject.activeSelf);
            Assert.False(Find("GameUI/LeftBlockLayer").gameObject.activeSelf);
            Assert.Equal(Vector3.zero, Find("GameUI/SecondBar").localScale);
        }

        [Fact]
        public void LeftBlockLayerTakesTouchesOnTheBar()
        {
            Begin(1, Story);
            Run("drag GameUI/FirstBar/ClothTool " + Emma + "ClothTarget", "wait 1");
            // Raw pointer events at the cloth tool's home: with the left block layer up, the tool
            // must not follow the move to the origin.
            EventSystem.PointerDown(new Vector2(-8.5f, 4));
            EventSystem.PointerMove(new Vector2(0, 0));
            Assert.Equal(new Vector3(-8.5f, 4), Find("GameUI/FirstBar/ClothTool").position);
            EventSystem.PointerUp(new Vector2(0, 0));
            Run("tap GameUI/SecondBar/page0/confirm", "wait 1");
            // After confirm the layer is down, so pressing at DressTool's home (-8.5, 2) and
            // moving to the origin drags it there.
            EventSystem.PointerDown(new Vector2(-8.5f, 2));
            EventSystem.PointerMove(new Vector2(0, 0));
            Assert.Equal(new Vector3(0, 0), Find("GameUI/FirstBar/DressTool").position);
        }

        [Fact]
        public void BallPopupPlaysThroughAndTheToolDragsAgain()
        {
            Begin(1, DressedUp);
            // DressedUp ends with the ball tool dropped on its target, which already marks it
            // complete and logs both ball slots at 0.
            Assert.True(Complete("BallTool"));
            Printed("slot ball_1 0", "slot ball_2 0");
            // Tapping the completed BallTool opens the popup, and tool1 then places the first
            // tape.
            Run("tap GameUI/FirstBar/BallTool", "wait 3", "drag " + Popup + "ToolGroup/tool1 " + Popup + "slots/tape_1/TapeTarget", "wait 1");
            // The rope tool is dragged six times, with 1.2 seconds after each, before rope_6 is
            // expected in the log.
            for (int i = 0; i < 6; i++) Run("drag " + Popup + "ToolGroup/tool2 " + Popup + "RopeTarget", "wait 1.2");
            Run("tap " + Popup + "slots/tape_1/Touch1", "tap " + Popup + "slots/tape_2/Touch2", "tap " + Popup + "RopeTouch",
                "drag " + Popup + "ToolGroup/tool3 " + Popup + "ScissorTarget", "wait 2", "tap " + Popup + "Rope2Touch");
            // The first 2.5 second comb rub must leave progress between 0.3 and 0.9. The second
            // rub must bring it to at least 0.99 and shrink the indicator to zero.
            Run("rub " + Popup + "ToolGroup/tool4 " + Popup + "BallImage/combTarget 2.5");
            Assert.InRange(Get<Image>("GameUI/ProgressIndicator/bar").fillAmount, 0.3f, 0.9f);
            Run("rub " + Popup + "ToolGroup/tool4 " + Popup + "BallImage/combTarget 2.5");
            Assert.True(Get<Image>("GameUI/ProgressIndicator/bar").fillAmount >= 0.99f);
            Assert.Equal(Vector3.zero, Find("GameUI/ProgressIndicator").localScale);
            Run("wait 1", "drag " + Popup + "ToolGroup/tool5 " + Popup + "SprayTarget", "wait 4");
            // The ball slot goes 0, 2 and then 3 around the spray particle, and Vo/22 closes the
            // whole sequence.
            Printed("sound Vo/18", "sound Vo/19", "slot tape_1 0", "sound Vo/20", "slot rope_6 0", "sound Vo/21", "slot tape_1 -1", "slot tape_2 -1",
                "slot rope_7 0", "slot rope_8 0", "slot ball 0", "slot ball 2", "particle spray", "slot ball 3", "sound Vo/22");
            // Find is expected to throw ArgumentException once the popup is gone. After a full
            // play-through BallTool is no longer a click tool, unlike after the early close below.
            Assert.Throws<System.ArgumentException>(() => Find("GameUI/BallPopup(Clone)"));
            Assert.False(Get<UIToolCompleteCheck>("GameUI/FirstBar/BallTool").clickTool);
        }

        [Fact]
        public void CombMustFadeTheBallBeforeTheSprayIsOffered()
        {
            Begin(1, DressedUp);
            Run("tap GameUI/FirstBar/BallTool", "wait 1");
            var popup = Find("GameUI/BallPopup(Clone)").GetComponent<BallPopup>();
            // OnRope2Touch is called directly to skip the tape, rope and scissor steps and land on
            // the comb stage.
            popup.OnRope2Touch();
            // Three seconds of combing leave the ball image alpha above 0.3 with the spray still
            // locked. Two more seconds unlock tool5.
            Run("rub " + Popup + "ToolGroup/tool4 " + Popup + "BallImage/combTarget 3", "wait 1");
            Assert.False(Get<UIToolCompleteCheck>(Popup + "ToolGroup/tool5").touchEnable);
            Assert.True(Get<Image>(Popup + "BallImage").color.a > 0.3f);
            Run("rub " + Popup + "ToolGroup/tool4 " + Popup + "BallImage/combTarget 2", "wait 1");
            Assert.True(Get<UIToolCompleteCheck>(Popup + "ToolGroup/tool5").touchEnable);
        }

        [Fact]
        public void BallPopupFirstHintMovesFromTheTapeToTheBall()
        {
            Begin(1, DressedUp);
            Run("tap GameUI/FirstBar/BallTool", "wait 0.5");
            Vector3 from = Find(Popup + "ToolGroup/tool1").position, to = Find(Popup + "slots/tape_1/Touch1").position, hand = Find(Popup + "handUITip").position;
            Assert.True(Find(Popup + "handUITip").gameObject.activeSelf);
            Assert.NotEqual(from, hand);
            // The hint hand has left tool1 and lies on the straight path to tape_1's Touch1: the
            // two partial distances add up to the whole to three decimal places.
            Assert.Equal(Vector2.Distance(from, to), Vector2.Distance(from, hand) + Vector2.Distance(hand, to), 3);
        }

        [Fact]
        public void BallPopupClosedEarlyLeavesAClickTool()
        {
            Begin(1, DressedUp);
            // Closing early removes the popup without Vo/22, keeps BallTool a click tool and drops
            // the left block layer.
            Run("tap GameUI/FirstBar/BallTool", "wait 1", "tap " + Popup + "CloseBtn", "wait 1");
            Assert.Throws<System.ArgumentException>(() => Find("GameUI/BallPopup(Clone)"));
            Assert.Equal(0, Count("sound Vo/22"));
            Assert.True(Get<UIToolCompleteCheck>("GameUI/FirstBar/BallTool").clickTool);
            Assert.False(Find("GameUI/LeftBlockLayer").gameObject.activeSelf);
            Run("tap GameUI/FirstBar/BallTool", "wait 1");
            // A second tap on BallTool plays the popup's first voice again, so Vo/18 is counted
            // twice.
            Assert.Equal(2, Count("sound Vo/18"));
        }

        [Fact]
        public void DanceRisesToLevelFourThenEnds()
        {
            Begin(1, DressedUp);
            Run("tap GameUI/FirstBar/DanceTool", "wait 1");
            // Starting the dance swaps the background sprite to bg2 and scales both bars to zero.
            Assert.Equal("bg2", Get<SpriteRenderer>("GameView/bg").sprite.name);
            Assert.Equal(Vector3.zero, Find("GameUI/FirstBar").localScale);
            Assert.Equal(Vector3.zero, Find("GameUI/BookBtn").localScale);
            Assert.Equal(Vector3.one, Find("GameView/Dance").localScale);
            Run("tap " + DanceButton, "wait 1.1");
            // Each hit, with a 1.1 second wait after it, adds 0.2 to the bar, so five hits reach
            // 1.
            Assert.Equal(0.2f, Get<Image>("GameView/Dance/Progress/bar").fillAmount, 3);
            for (int i = 0; i < 4; i++) Run("tap " + DanceButton, "wait 1.1");
            Assert.Equal(1f, Get<Image>("GameView/Dance/Progress/bar").fillAmount, 3);
            // Seven seconds after the last hit, the finish particle, win sound, victory animation
            // and story music follow in order.
            Run("wait 7");
            Printed("anim emma dance1", "anim emma dance5", "particle DanceFinishParticle", "sound win", "anim emma victory", "sound cheer", "sound Vo/25",
                "music BGM/LV1_story", "spine emma 25");
        }

        [Fact]
        public void MissesNeverTakeTheDanceBelowTheBottom()
        {
            Begin(1, DressedUp);
            Run("tap GameUI/FirstBar/DanceTool", "wait 9");
            // Nine seconds without taps log "particle particle" three times, yet the bar stays at
            // 0 rather than going below. The next hit still plays dance1.
            Assert.Equal(3, Count("particle particle"));
            Assert.Equal(0f, Get<Image>("GameView/Dance/Progress/bar").fillAmount);
            Run("tap " + DanceButton, "wait 1.1");
            Printed("anim emma dance1");
        }

        [Fact]
        public void TappedButtonsTimeoutDoesNothing()
        {
            Begin(1, DressedUp);
            // A hit followed by a 2.2 second wait leaves Miss at zero scale and keeps the 0.2
            // already gained.
            Run("tap GameUI/FirstBar/DanceTool", "wait 1", "tap " + DanceButton, "wait 2.2");
            Assert.Equal(Vector3.zero, Find("GameView/Dance/Miss").localScale);
            Assert.Equal(0.2f, Get<Image>("GameView/Dance/Progress/bar").fillAmount, 3);
        }

        [Fact]
        public void KeyAPlaysTheClosingStoryAndSavesTheLevel()
        {
            Begin(1, Story);
            // key A ends the game part at once. One second in, the bar is gone but spine 26 has
            // not played yet.
            Run("key A", "wait 1");
            Assert.Equal(Vector3.zero, Find("GameUI/FirstBar").localScale);
            Assert.Equal(0, Count("spine emma 26"));
            Run("wait 8");
            // The game music stops before the story music starts, and the fly and bee sounds are
            // stopped before the level is reported done.
            Printed("music stop BGM/LV1_game", "music BGM/LV1_story", "spine emma 25", "sound fly", "spine emma 26", "sound bee", "spine emma 27",
                "music stop fly", "music stop bee", "level 1 done");
            // Completion is stored in PlayerPrefs under level_done_1 with the value 1.
            Assert.Equal(1, PlayerPrefs.GetInt("level_done_1"));
        }
    }
}
