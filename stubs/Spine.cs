// Stand-in for the Spine runtime (Spine, Spine.Unity): the animation set on a skeleton, printed as `spine OBJECT NAME`.
using System;
using UnityEngine;

namespace Spine
{
    public class AnimationState
    {
        readonly Component owner;

        public AnimationState(Component owner) { this.owner = owner; }

        public void SetAnimation(int trackIndex, string animationName, bool loop) => Debug.Log($"spine {owner.name} {animationName}");

        public void ClearTracks()
        {
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public float timeScale = 1;
        [NonSerialized] AnimationState _state;

        public AnimationState state => _state ??= new AnimationState(this);
    }
}
