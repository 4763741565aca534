using Bone2D;
using UnityEngine;
using Xunit;
using static Game.Tests.Game;

namespace Game.Tests
{
    public class Level1Tests
    {
        [Fact]
        public void StartPlaysTheStoryThenShowsTheBarAndMusic()
        {
            Begin(1);
            Assert.True(Find("GameUI/BlockLayer2").gameObject.activeSelf);
            Assert.False(Find("GameUI/SceneLock").gameObject.activeSelf);
            Run("wait 5");
            Assert.False(Find("GameUI/BlockLayer2").gameObject.activeSelf);
            Assert.Equal(Vector3.zero, Find("GameUI/FirstBar").localScale);
            Run("wait 3");
            Printed("sound UI/RopeSwing", "spine emma 1", "sound Vo/01", "spine emma 3", "sound Vo/03", "music BGM/LV1_game");
            Assert.Equal(Vector3.one, Find("GameUI/FirstBar").localScale);
            Assert.Equal(Vector3.one, Find("GameUI/BookBtn").localScale);
        }
    }
}
