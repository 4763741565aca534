namespace Level5
{
    /// <summary>
    /// Level 5 play view: the food tool opens the food popup, and the level ends when it is done.
    /// </summary>
    public class GameViewController : BaseGameViewController
    {
        public void OnTool1FoodClick(CollisionTriggerTool tool)
        {
            LevelPageManager.Instance.uiController.ShowSecondPopup<FoodController>("FoodPopup", tool.transform);
        }

        /// <summary>
        /// Called from FoodController.OnClose. A popup closed early passes false, and the tool stays a
        /// click tool that opens it again.
        /// </summary>
        public void FoodFinish(bool isFinish)
        {
            if (isFinish)
            {
                SetToolDone("FoodTool", true, true, 0f, true);
            }
        }
    }
}
