using UnityEngine;

namespace Data
{
    /// <summary>What the player has done, kept in PlayerPrefs.</summary>
    public static class GameData
    {
        public static void SetLevelDone(int level)
        {
            PlayerPrefs.SetInt("level_done_" + level, 1);
        }
    }
}
