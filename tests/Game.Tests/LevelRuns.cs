using System;
using System.Collections.Generic;
using System.Linq;

namespace Game.Tests
{
    /// <summary>
    /// Alice's levels played from her map: level 4 won with its first swap; level 8 has one move and the horse's bonus;
    /// and a new player's way into a level from the start.
    /// </summary>
    public static class LevelRuns
    {
        /// <summary>
        /// Swaps the chips of cells (2, 5) and (3, 5), 62 pixels a cell from cell (0, 0) at (357, 570):
        /// a line of three in levels 1, 4 and 8.
        /// </summary>
        public static readonly string[] Match = { "mouse down 481 260", "mouse up 481 260", "mouse down 543 260", "mouse up 543 260" };

        /// <summary>
        /// Alice with the levels before the given one won, each with a badge; SETTINGS as GameRun's.
        /// </summary>
        public static GameRun Before(int level, Action<UserData> edit, params string[] settings)
        {
            return Saves.UserWithSave(u =>
            {
                Saves.WonUpTo(u, level - 1, level - 1);
                u.MapGatesProgress[0] = 2;
                u.UpgradesProgress["Bridge"] = 1;
                edit(u);
            }, settings);
        }

        /// <summary>
        /// From the map into the level, screen the level's menu, and make the swap.
        /// </summary>
        public static string[] Play(int level, params string[] after)
        {
            return new[] { "click PointsBaseTransform/" + level, "wait 1", "click PlayWindowPlayButton", "wait 7", "screen match_3_main_menu" }
                .Concat(Match).Concat(after).ToArray();
        }

        /// <summary>
        /// Level 4's finish: its animation and window, then the statistics, which count for some seconds.
        /// </summary>
        public static readonly string[] Finish = { "wait 6", "click FinishButton", "wait 2", "click FinishLevelButton" };

        /// <summary>
        /// A new player, the map, and level 1 (the one open) through its point and play window, or
        /// another level through level 1's level list (GameRun.Editor); level 1 then shows its first tutorial.
        /// </summary>
        public static IEnumerable<string> Level(int level)
        {
            string[] start = { "wait 5", "type InputField Alice", "click NewUserButtonOkForce", "wait 2", "click ButtonPlay", "wait 5" };
            if (level == 1)
            {
                return start.Concat(new[] { "click PointsBaseTransform/1", "wait 1", "click PlayWindowPlayButton", "wait 7", "click tutor/ButtonOk", "wait 1" });
            }
            return start.Concat(Saves.ToLevelList).Concat(new[] { "click LevelBtn_" + level, "wait 5" });
        }
    }
}
