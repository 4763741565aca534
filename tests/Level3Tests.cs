/*
 * Drives level 3 on alisa: glass with fish, petals, and a mask popup where the scissor opens the
 * pack and the facial is placed and tapped twice. Then come the fish and facial taps on alisa, the
 * towel rub, and the nail popup that ends the level. Step arrays build on one another with Concat,
 * so each test replays its prefix after Begin.
 */
using System.Linq;
using Bone2D;
using UnityEngine;
using Xunit;
using static Game.Tests.Game;

namespace Game.Tests
{
    public class Level3Tests
    {
        const string Alisa = "GameView/Container/alisa/";
        const string Bar = "GameUI/FirstBar/";
        const string Mask = "GameUI/MaskPopup(Clone)/";

        static readonly string[] Story = { "wait 7" };
        /// <summary>
        /// Glass.Take(3) stops after the drag and its wait, before the choice. At that point page0
        /// is open and every glass slot still shows index 0.
        /// </summary>
        static readonly string[] Glass = Story.Concat(new[]
        {
            "drag " + Bar + "GlassTool GameView/Container/glassTarget", "wait 1", "tap GameUI/SecondBar/page0/choice1", "tap GameUI/SecondBar/page0/confirm", "wait 2",
        }).ToArray();
        static readonly string[] Petal = Glass.Concat(new[]
        {
            "drag " + Bar + "PetalTool GameView/Container/petalTarget", "wait 1", "tap GameUI/SecondBar/page1/choice2", "tap GameUI/SecondBar/page1/confirm", "wait 1",
        }).ToArray();
        /// <summary>
        /// The facial is tapped twice, 1.1 seconds apart. The popup test expects facial slots 0, 1
        /// and 2 and then mask_face 0.
        /// </summary>
        static readonly string[] MaskPopup = Petal.Concat(new[]
        {
            "tap " + Bar + "MaskTool", "wait 1", "drag " + Mask + "ScissorTool " + Mask + "slots/pack/packTarget", "wait 1.5",
            "drag " + Mask + "FacialTool " + Mask + "slots/facial/faceTarget", "wait 1", "tap " + Mask + "FacialTouch", "wait 1.1", "tap " + Mask + "FacialTouch", "wait 1.5",
        }).ToArray();
        static readonly string[] Towel = MaskPopup.Concat(new[]
        {
            "tap " + Alisa + "fishTouch", "tap " + Alisa + "facialTouch", "wait 1", "rub " + Bar + "TowelTool " + Alisa + "slots/dirt/towelTarget 2", "wait 1",
        }).ToArray();

        static UIToolCompleteCheck Tool(string name) => Get<UIToolCompleteCheck>(Bar + name);

        [Fact]
        public void StartOpensTheLockThenTheStoryThenTheUI()
        {
            Begin(3, "wait 0.3");
            Assert.True(Find("GameUI/SceneLock").gameObject.activeSelf);
            Run(Story);
            // The lock is followed by the rope sound, spines 60 and 61 with their voices, then the
            // bar at full scale and GlassTool touchable.
            Printed("sound UI/RopeSwing", "spine alisa 60", "sound Vo/55", "spine alisa 61", "sound Vo/56");
            Assert.Equal(Vector3.one, Find("GameUI/FirstBar").localScale);
            Assert.True(Tool("GlassTool").touchEnable);
        }

        [Fact]
        public void GlassWithFish()
        {
            Begin(3, Glass.Take(3).ToArray());
            Assert.All(Get<Level3.GameViewController>("GameView").GlassSlots, slot => Assert.Equal(0, slot.displayIndex));
            Assert.True(Find("GameUI/SecondBar/page0").gameObject.activeSelf);
            Run(Glass.Skip(3).ToArray());
            // choice1 shows both fish slots at 1, and confirming completes the glass and unlocks
            // PetalTool.
            Printed("slot fish_1 1", "slot fish_2 1", "sound Vo/57");
            Assert.True(Tool("GlassTool").Complete);
            Assert.True(Tool("PetalTool").touchEnable);
        }

        [Fact]
        public void Petals()
        {
            Begin(3, Petal);
            // choice2 sets the front and back petals to 2.
            Printed("slot petal_front 2", "slot petal_back 2");
            Assert.True(Tool("PetalTool").Complete);
            Assert.True(Tool("MaskTool").touchEnable);
        }

        [Fact]
        public void MaskPopupThenFishThenFace()
        {
            Begin(3, MaskPopup);
            Printed("sound Vo/58", "sound Vo/59", "slot pack 1", "sound Vo/61", "slot facial 0", "slot facial 1", "slot facial 2", "slot mask_face 0");
            Assert.True(Get<SpriteTouch>(Alisa + "fishTouch").touchEnable);
            Run("tap " + Alisa + "fishTouch");
            // The fish tap shows the water slots at 0 and hides glass_3, fish_2 and petal_back.
            // MaskTool stays incomplete until facialTouch fades mask_face to alpha 0.
            Printed("slot water_on1 0", "slot water_on2 0", "slot glass_3 -1", "slot fish_2 -1", "slot petal_back -1");
            Assert.False(Tool("MaskTool").Complete);
            Run("tap " + Alisa + "facialTouch", "wait 1");
            Assert.Equal(0f, Get<Slot>(Alisa + "slots/mask_face").color.a);
            Assert.True(Tool("MaskTool").Complete);
        }

        [Fact]
        public void MaskPopupClosedEarlyChangesNothing()
        {
            Begin(3, Petal);
            Run("tap " + Bar + "MaskTool", "wait 1", "tap " + Mask + "CloseBtn", "wait 1");
            // Closing the popup early logs no mask_face, leaves fishTouch off and keeps MaskTool a
            // touchable click tool.
            Assert.Equal(0, Count("slot mask_face 0"));
            Assert.False(Get<SpriteTouch>(Alisa + "fishTouch").touchEnable);
            Assert.True(Tool("MaskTool").clickTool && Tool("MaskTool").touchEnable);
        }

        [Fact]
        public void OnlyTheFirstFinishedMaskEnablesTheFishTap()
        {
            Begin(3, Petal);
            var view = Get<Level3.GameViewController>("GameView");
            // MaskFinish(true) is called directly, bypassing the popup. The second call after the
            // fish tap logs mask_face again but leaves fishTouch off.
            view.MaskFinish(true);
            Run("tap " + Alisa + "fishTouch");
            view.MaskFinish(true);
            Assert.Equal(2, Count("slot mask_face 0"));
            Assert.False(Get<SpriteTouch>(Alisa + "fishTouch").touchEnable);
        }

        [Fact]
        public void TowelErasesTheSlotOnce()
        {
            Begin(3, Towel);
            Assert.Equal(0f, Get<Slot>(Alisa + "slots/dirt").color.a);
            Assert.True(Tool("TowelTool").Complete);
            Assert.True(Tool("NailTool").touchEnable);
            // A second towel rub after completion does not log Vo/63 again.
            Run("rub " + Bar + "TowelTool " + Alisa + "slots/dirt/towelTarget 1", "wait 1");
            Assert.Equal(1, Count("sound Vo/63"));
        }

        [Fact]
        public void NailsThenTheClosingStoryOnceEveryToolIsDone()
        {
            Begin(3, Towel);
            Run("tap " + Bar + "NailTool", "wait 1", "tap GameUI/NailPopup(Clone)/Nails/nail2", "tap GameUI/NailPopup(Clone)/FinishBtn", "wait 0.5");
            // FinishBtn with nail2 shows hand and both nails at 2, and both particles play.
            Printed("sound Vo/64", "slot hand 2", "slot nailR 2", "slot nailL 2", "particle quanpingsmall", "particle quanpingBig");
            // NailTool is still incomplete 0.5 seconds after finishing, with no closing spine yet.
            // Another 0.3 seconds completes it.
            Assert.False(Tool("NailTool").Complete);
            Assert.Equal(0, Count("spine alisa 73"));
            Run("wait 0.3");
            Assert.True(Tool("NailTool").Complete);
            Run("wait 7");
            // Within seven seconds the closing spines and suspicious music play in order, ending
            // with the level-done line.
            Printed("spine alisa 73", "spine alisa 74", "music BGM/LV3_suspicious", "spine alisa 75", "level 3 done");
        }
    }
}
