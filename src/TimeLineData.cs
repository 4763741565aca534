using System;

namespace SoundTimeLinePlayer
{
    /// <summary>One line of a story: the animation to play, its sound, and how long it lasts.</summary>
    [Serializable]
    public class TimeLineData
    {
        public string animation;
        public string sound;
        public float seconds;
    }
}
