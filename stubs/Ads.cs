// Stand-in for the rewarded-video ads service: a video is never rewarded unless a test's own call says so.
using System;

namespace Ads
{
    public static class RewardedVideo
    {
        static bool rewarded;

        public static void Show(string placement, Action<bool> done) => done(rewarded);

        /// <summary>For tests only: nothing in the game or in play/ calls it.</summary>
        public static void SetRewardedForTest(bool value) => rewarded = value;

        internal static void Clear() => rewarded = false;
    }
}
