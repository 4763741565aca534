/*
 * Manages level 2's scene. In Awake it publishes itself as the static Instance and resolves the
 * level-specific UI and view controllers from the base references. Once the loading screen is
 * removed, any level other than 1 passes through ShowSceneLock first. StartGame then runs in
 * order: show a block layer, activate the view, preload it, remove the block, play the start
 * story, and finally show the UI.
 */
using System.Collections.Generic;
using Data;
using UnityEngine;

namespace Level2 {
    public class LevelPageManager: GamePageManager {
        public static LevelPageManager Instance;

        [Space]
        public GameUIController uiController;
        public GameViewController gameViewController;

        #region public variable

        #endregion

        #region private variable

        #endregion


        #region populate function

        protected override void Awake() {
            base.Awake();
            // Level code such as GameViewController reaches the controllers through this static
            // field. A later Awake of another instance overwrites it.
            Instance = this;

            // Both GetComponent calls need the base controller objects to carry the Level2
            // controller types, or these fields end up null.
            uiController = baseGameUIController.GetComponent<GameUIController>();
            gameViewController = baseGameViewController.GetComponent<GameViewController>();
        }

        protected override void Init() {
        }

        protected override int GetLevelIndex() {
            // The namespace of the declaring type is read at run time. For Level2 it is "Level2",
            // and its last character "2" parses to 2. Only one trailing digit is read, so the
            // namespace must end in a single digit.
            var currentLevelName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace;
            Debug.Log("currentLevelName: " + currentLevelName);
            return int.Parse(currentLevelName.Substring(currentLevelName.Length - 1, 1));
        }

        protected override void OnLoadingRemoved() {
            base.OnLoadingRemoved();

            var curLevelConfig = "Level" + currentLevelIndex;
            // The lock is skipped only when the config name equals "Level1". Any other index shows
            // the scene lock, and StartGame runs from its callback.
            if (curLevelConfig == "Level1") { StartGame(); }
            else {
                ShowSceneLock(curLevelConfig, () => { StartGame(); });
            }
        }

        #endregion

        #region private function

        public void StartGame() {
            BlockLayer.Show("BlockLayer2");
            gameViewController.gameObject.SetActive(true);
            // This handler is attached before StartPreLoad is called, so it is in place when
            // preloading completes. It removes the block layer, then starts the UI's ShowUI
            // coroutine with 0.5 once the start story's end callback fires.
            gameViewController.OnPreloaded += () => {
                BlockLayer.Remove();
                gameViewController.ShowStory(() => { uiController.StartCoroutine(uiController.ShowUI(0.5f)); });
            };
            gameViewController.StartPreLoad();
        }

        #endregion

        #region protected function

        protected override void OnUnlockContents() {
            uiController.UnlockToolsAndDecoras();
        }

        protected override void OnUnlockLevels() {
            uiController.UnlockLevels();
        }

        #endregion
    }
}
