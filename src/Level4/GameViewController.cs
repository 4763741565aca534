using UnityEngine.UI;

namespace Level4
{
    /// <summary>
    /// Level 4 play view. The run starts with the game, and the level ends when the run does.
    /// </summary>
    public class GameViewController : BaseGameViewController
    {
        /// <summary>Covers the screen while the cat is put back after a fall.</summary>
        public Image Mask;

        public void StartGame()
        {
            RunController.Instance.GameStart();
        }

        public void OnAllToolDone()
        {
            CatController.instance.CouldMove = false;
            CatController.instance.CouldJump = false;
            OnAllToolsDone();
        }
    }
}
