/*
 * Level 3's UI controller. It adds nothing to BaseGameUIController, but Level3.LevelPageManager
 * looks it up by this concrete type.
 */
using DG.Tweening;
using UnityEngine;

namespace Level3
{
    public class GameUIController : BaseGameUIController
    {
        #region public variable

        #endregion

        #region private variable

        #endregion


        #region populate function

        protected override void Awake() {
            base.Awake();
        }

        #endregion

        #region private function

        #endregion

        #region protected function

        #endregion
    }
}
