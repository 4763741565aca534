/*
 * Start does not call base.Start; it only sets up the collision trigger tools found under BigFace.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Level2
{
    public class GameUIController : BaseGameUIController
    {
        public Transform BigFace;

        protected override void Awake()
        {
            base.Awake();
            
        }

        protected override void Start()
        {
            SetUpAllCollisionTriggerTools(BigFace);
        }
    }
}
