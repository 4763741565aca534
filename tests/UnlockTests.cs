/*
 * Checks, for each of levels 1 to 5, which lock markers show for each purchase state. The test
 * expects each LoadBought to leave only the named product bought: with no purchase every lock
 * under GameUI shows, the contents product hides the bar locks but not the book lock, and the
 * levels product does the reverse.
 */
using System.Linq;
using Play;
using UnityEngine;
using Xunit;
using static Game.Tests.Game;

namespace Game.Tests
{
    public class UnlockTests
    {
        /// <summary>
        /// Passing true includes inactive children, so hidden locks are still found and their
        /// activeSelf checked.
        /// </summary>
        static Transform[] Locks(string under) => Find(under).GetComponentsInChildren<Transform>(true).Where(t => t.name == "Lock").ToArray();

        static void LoadBought(int level, string product)
        {
            // The purchase is marked after the reset and before Program.Load, and the two-second
            // wait matches the start wait passed to Begin.
            Engine.Reset();
            Billing.Store.MarkBoughtForTest(product);
            Program.Load(level);
            Run("wait 2");
        }

        [Fact]
        public void OnlyBoughtContentsAndLevelsHideTheLocks()
        {
            for (int level = 1; level <= 5; level++)
            {
                Begin(level, "wait 2");
                Assert.All(Locks("GameUI"), mark => Assert.True(mark.gameObject.activeSelf));
                LoadBought(level, GamePageManager.ContentsProduct);
                Assert.All(Locks("GameUI/FirstBar").Concat(Locks("GameUI/SecondBar")), mark => Assert.False(mark.gameObject.activeSelf));
                Assert.True(Find("GameUI/BookBtn/Lock").gameObject.activeSelf);
                LoadBought(level, GamePageManager.LevelsProduct);
                Assert.False(Find("GameUI/BookBtn/Lock").gameObject.activeSelf);
                Assert.All(Locks("GameUI/FirstBar").Concat(Locks("GameUI/SecondBar")), mark => Assert.True(mark.gameObject.activeSelf));
            }
        }
    }
}
