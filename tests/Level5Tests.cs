/*
 * Tests of level 5's two tasks: a food popup, opened from the FoodTool button, where each food is
 * dragged onto its matching plate, and a line handle dragged along one axis that sizes a sprite
 * mask. The food tests use scripted tap and drag steps, while the line tests also send raw pointer
 * down, move and up events at given points before finishing with a scripted drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Game.Tests.Game;

namespace Game.Tests
{
    public class Level5Tests
    {
        const string Popup = "GameUI/FoodPopup(Clone)/";
        const string Line = "GameView/Container/LineMask/";

        /// <summary>
        /// Drags food N onto the plateTarget of plate N, so foods and plates must share numbers;
        /// the half-second wait lets each placement settle.
        /// </summary>
        static void Feed(int food) => Run("drag " + Popup + "food" + food + " " + Popup + "plate" + food + "/plateTarget", "wait 0.5");

        [Fact]
        public void NineFoodsOnPlatesEndTheLevel()
        {
            Begin(5, "wait 2", "tap GameUI/FirstBar/FoodTool", "wait 1");
            Assert.True(Find(Popup + "handUITip").gameObject.activeSelf);
            // The hand tip's offset from food0 has a y to x ratio of -4.5, to two places.
            var hand = Find(Popup + "handUITip").localPosition - Find(Popup + "food0").localPosition;
            Assert.Equal(-4.5f, hand.y / hand.x, 2);
            // Feeds foods 0 to 7; plate7 then shows frame 1, and each placement adds one particle,
            // eight in all.
            for (int i = 0; i < 8; i++) Feed(i);
            Assert.Equal(1, Get<DisplaySpriteFrames>(Popup + "plate7").displayIndex);
            Assert.Equal(8, Count("particle quanpingsmall"));
            // With one food left the popup stays open even after two seconds, and voice 125 has
            // not played.
            Run("wait 2");
            Assert.NotNull(Find("GameUI/FoodPopup(Clone)"));
            Assert.Equal(0, Count("sound Vo/125"));
            // The ninth food plays the voice, done particle and shiny sound; the popup stays one
            // second more, then closes and the tool is marked Complete.
            Feed(8);
            Printed("sound Vo/125", "particle doneParticle", "sound UI/shiny");
            Assert.NotNull(Find("GameUI/FoodPopup(Clone)"));
            Run("wait 1");
            Assert.Throws<System.ArgumentException>(() => Find("GameUI/FoodPopup(Clone)"));
            Assert.True(Get<UIToolCompleteCheck>("GameUI/FirstBar/FoodTool").Complete);
            Printed("level 5 done");
        }

        [Fact]
        public void FoodPopupClosedEarlyOpensAgain()
        {
            Begin(5, "wait 2", "tap GameUI/FirstBar/FoodTool", "wait 1");
            Feed(0);
            // Closing after one food leaves the tool incomplete, and reopening shows plate0 back
            // at frame 0.
            Run("tap " + Popup + "CloseBtn", "wait 0.5");
            Assert.Throws<System.ArgumentException>(() => Find("GameUI/FoodPopup(Clone)"));
            Assert.False(Get<UIToolCompleteCheck>("GameUI/FirstBar/FoodTool").Complete);
            Run("tap GameUI/FirstBar/FoodTool", "wait 1");
            Assert.Equal(0, Get<DisplaySpriteFrames>(Popup + "plate0").displayIndex);
        }

        [Fact]
        public void LineDragMovesForwardOnOneAxisAndFinishes()
        {
            Begin(5, "wait 2");
            var handle = Get<LineDrag>(Line + "handle");
            bool finished = false;
            handle.OnFinished += () => finished = true;
            // Moving the pointer from (-4, -3) to (0, -1) puts the handle at local (0, 0), and the
            // mask width still reads 0 after 0.1 seconds.
            EventSystem.PointerDown(new Vector2(-4, -3));
            EventSystem.PointerMove(new Vector2(0, -1));
            Assert.Equal(new Vector3(0, 0), handle.transform.localPosition);
            Run("wait 0.1");
            Assert.Equal(0f, Get<SpriteMask>("GameView/Container/LineMask").maskSize.x, 3);
            EventSystem.PointerUp(new Vector2(0, -1));
            // Dragging the handle onto finish raises OnFinished and leaves both the handle x and
            // the mask width at 4.
            Run("drag " + Line + "handle " + Line + "finish");
            Assert.True(finished);
            Assert.Equal(4f, handle.transform.localPosition.x, 3);
            Assert.Equal(4f, Get<SpriteMask>("GameView/Container/LineMask").maskSize.x, 3);
        }

        [Fact]
        public void LineDragIgnoresBackwardsAndRaisesTheFirstDragOnce()
        {
            Begin(5, "wait 2");
            var handle = Get<LineDrag>(Line + "handle");
            int firstDrags = 0;
            handle.OnFirstDrag += () => firstDrags++;
            EventSystem.PointerDown(new Vector2(-4, -3));
            // A move left to (-6, -3) leaves the handle at x -4, and two separate drags raise
            // OnFirstDrag only once.
            EventSystem.PointerMove(new Vector2(-6, -3));
            Assert.Equal(-4f, handle.transform.localPosition.x);
            EventSystem.PointerUp(new Vector2(-6, -3));
            Run("drag " + Line + "handle " + Line + "finish");
            Assert.Equal(1, firstDrags);
        }
    }
}
