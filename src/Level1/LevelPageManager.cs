/*
 * Entry point for the level page. In Awake it publishes itself as Instance and picks up the UI and
 * view controllers. It takes the level number from its namespace. After loading, it starts at once
 * for Level1 or goes through the scene lock first. StartGame activates the game view, preloads it,
 * plays the opening story and then shows the UI.
 */
using UnityEngine;

namespace Level1
{
    public class LevelPageManager : GamePageManager
    {
        /// <summary>
        /// Set in Awake after base.Awake; code that reads it finds null before this Awake has run.
        /// </summary>
        public static LevelPageManager Instance;

        [Space]
        public GameUIController uiController;
        public GameViewController gameViewController;

        protected override void Awake()
        {
            base.Awake();
            Instance = this;

            uiController = baseGameUIController.GetComponent<GameUIController>();
            gameViewController = baseGameViewController.GetComponent<GameViewController>();
        }

        protected override void Init()
        {
        }

        protected override int GetLevelIndex()
        {
            // The number is parsed from the last character of the namespace alone: Level1 gives
            // "1", then 1.
            string currentLevelName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace;
            Debug.Log("currentLevelName: " + currentLevelName);
            return int.Parse(currentLevelName.Substring(currentLevelName.Length - 1, 1));
        }

        protected override void OnLoadingRemoved()
        {
            base.OnLoadingRemoved();

            string currentLevelName = "Level" + currentLevelIndex;
            if (currentLevelName == "Level1")
            {
                StartGame();
            }
            else
            {
                ShowSceneLock(currentLevelName, () => { StartGame(); });
            }
        }

        public void StartGame()
        {
            BlockLayer.Show("BlockLayer2");
            gameViewController.gameObject.SetActive(true);
            // Subscribed before StartPreLoad so the handler is in place when preloading finishes;
            // the block layer stays up until then.
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove();
                gameViewController.ShowStory(() =>
                {
                    uiController.StartCoroutine(uiController.ShowUI(0.5f));
                });
            };
            gameViewController.StartPreLoad();
        }

        protected override void OnUnlockContents()
        {
            uiController.UnlockToolsAndDecoras();
        }

        protected override void OnUnlockLevels()
        {
            uiController.UnlockLevels();
        }
    }
}
