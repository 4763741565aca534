/*
 * Level 5 UI controller whose Awake only defers to its base class.
 */
using UnityEngine;
using DG.Tweening;
namespace Level5
{
    public class GameUIController : BaseGameUIController
    {
        protected override void Awake()
        {
            base.Awake();
        }
    }
}
