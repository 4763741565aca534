/*
 * Level1's game UI controller, adding nothing beyond the base class Awake.
 */
using UnityEngine;

namespace Level1
{
    /// <summary>
    /// 游戏场景UI控制
    /// </summary>
    public class GameUIController : BaseGameUIController
    {
        protected override void Awake()
        {
            base.Awake();
        }
    }

}
