/*
 * Starts level 5 once loading is removed. The scene lock for "Level" plus the level index gets
 * StartGame as its callback, and StartGame activates the view and preloads it. When preload ends,
 * the block layer goes and the UI coroutine starts. Unlike level 4, it never starts the view's
 * game itself.
 */
using UnityEngine;

namespace Level5
{
    /// <summary>
    /// Level 5 page entry point. It starts like the other levels, without a story: the UI shows once
    /// the view has preloaded.
    /// </summary>
    public class LevelPageManager : GamePageManager
    {
        public static LevelPageManager Instance;

        [Space]
        public GameUIController uiController;
        public GameViewController gameViewController;

        protected override void Awake()
        {
            base.Awake();
            // Level5.GameViewController reaches uiController through this static, for example to
            // open the food popup.
            Instance = this;

            uiController = baseGameUIController.GetComponent<GameUIController>();
            gameViewController = baseGameViewController.GetComponent<GameViewController>();
        }

        protected override void OnLoadingRemoved()
        {
            base.OnLoadingRemoved();
            ShowSceneLock("Level" + currentLevelIndex, () => { StartGame(); });
        }

        public void StartGame()
        {
            // The block layer stays from before the view is activated until the preload handler
            // removes it.
            BlockLayer.Show("BlockLayer2");
            gameViewController.gameObject.SetActive(true);
            // The handler is added before StartPreLoad, so it is in place however soon preload
            // ends.
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove();
                uiController.StartCoroutine(uiController.ShowUI(0.5f));
            };
            gameViewController.StartPreLoad();
        }
    }
}
