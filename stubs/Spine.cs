// Stand-in for the Spine runtime (Spine, Spine.Unity): a skeleton's animation tracks, printed as `spine OBJECT NAME`.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class TrackEntry
    {
        public string animationName;
        public bool loop;
    }

    public class AnimationState
    {
        readonly Component owner;
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public AnimationState(Component owner) { this.owner = owner; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Debug.Log($"spine {owner.name} {animationName}");
            return tracks[trackIndex] = new TrackEntry { animationName = animationName, loop = loop };
        }

        public void ClearTracks() => tracks.Clear();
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
