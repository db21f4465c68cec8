/*
 * Holds scoring tables and shared score state as static fields read by the rest of the game. Both
 * points tables have ten entries indexed by level. checkLevelUp compares a running target count
 * with a cumulative threshold. getHiScoreOffset turns a hi-score page into a start index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Allegory
{
    internal static class ScoreManager
    {
        public static int[] pointsPerTarget = new int[] { 500, 700, 1000, 1200, 1400, 1600, 1800, 2000, 2200, 2500 };
        public static int[] enemyPoints = new int[] { 50, 75, 100, 125, 150, 175, 200, 225, 250, 275 };

        public static int TARGETS_PER_LEVEL = 20;
        public static int TARGETS_PER_REMOVER = 13;
        public static int HI_SCORES_PER_GAME_MODE = 8;

        public static int score;

        /// <summary>
        /// Return true if targetCounter has reached the number of targets
        /// that completes the given level.
        /// </summary>
        public static bool checkLevelUp(int targetCounter, int level)
        {
            bool levelUp = false;
            // The last level never levels up; for example, with ten entries level 9 always returns
            // false.
            if (level < (pointsPerTarget.Length-1))
            {
                int levelUpTargets = 0;
                // The loop runs level + 1 times, so the threshold is (level + 1) * 20: level 0
                // needs 20 targets and level 2 needs 60. Because the test uses equality, a count
                // that skips past the threshold never triggers a level-up.
                for (int counter = 0; counter <= level; counter++)
                {
                    levelUpTargets += TARGETS_PER_LEVEL;
                }

                if (targetCounter == levelUpTargets)
                    levelUp = true;
            }
            return levelUp;
        }

        public static int getHiScoreOffset(int hiScorePage)
        {
            // Each page holds eight scores, so page 2 starts at index 16.
            return HI_SCORES_PER_GAME_MODE * hiScorePage;
        }


        /// <summary>
        /// Both start at -1, a value outside any valid index.
        /// </summary>
        public static int newHiScorePosition = -1;
        public static int newHiScoreGameMode = -1;
        public static string playerName = "";
    }
}
