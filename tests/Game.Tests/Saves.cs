using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Game.Tests
{
    /// <summary>
    /// The user Alice made from the start, her save then edited for the progress a test needs, and
    /// runs that go from the main menu to the map.
    /// </summary>
    public static class Saves
    {
        public static readonly string[] ToMap = { "wait 5", "click ButtonPlay", "wait 6" };

        /// <summary>
        /// From the map, in a run with GameRun.Editor: level 1 entered (which turns the editor's cheats
        /// on) and its menu's ButtonSelectLevel opening the level list.
        /// </summary>
        public static readonly string[] ToLevelList = { "click PointsBaseTransform/1", "wait 1", "click PlayWindowPlayButton", "wait 1", "click ButtonSelectLevel", "wait 3" };

        /// <summary>
        /// Alice with her horse chosen and tutorials off, so the map opens without the intro and
        /// tutorials.
        /// </summary>
        public static GameRun UserWithSave(Action<UserData> edit, params string[] settings)
        {
            var run = new GameRun(settings);
            run.Play("wait 5", "type InputField Alice", "click NewUserButtonOkForce", "wait 1");
            EditUser(run, u =>
            {
                u.HorseType = 0;
                u.Tutorials = false;
                edit(u);
            });
            return run;
        }

        public static UserData EditUser(GameRun run, Action<UserData> edit)
        {
            string file = SaveFile(run);
            var saved = (StandaloneSavedData)BinarySaver.Load(file);
            UserData user = saved.Users[saved.CurrentUser];
            edit(user);
            BinarySaver.Save(saved, file);
            return user;
        }

        /// <summary>
        /// The game's save file, in its folder under the run's Documents.
        /// </summary>
        public static string SaveFile(GameRun run)
        {
            return Directory.GetFiles(Path.Combine(run.Home, "Documents"), "save.die", SearchOption.AllDirectories).Single();
        }

        /// <summary>
        /// Levels 1 to last won with two stars each, and the first BADGED of them with a badge, as the saves of the wins hold them.
        /// </summary>
        public static void WonUpTo(UserData user, int last, int badged = 0, bool normalMode = true)
        {
            for (int i = 1; i <= last; i++)
            {
                user.MapPointsData[i.ToString()] = new MapPointData { Id = i.ToString(), State = (int)MapPointState.MPS_COMPLETED, Stars = 2, Badge = i <= badged, AnimationShowed = true, NormalModeEnded = normalMode };
            }
            user.Stars = 2 * last;
            user.Badges = badged;
        }

        /// <summary>
        /// Alice's data as saved.
        /// </summary>
        public static UserData User(GameRun run)
        {
            return EditUser(run, u => { });
        }

        /// <summary>
        /// Swaps two cells of an 8 x 8 board with the mouse: cell (x, y) is at pixel (357 + 62x, 570 - 62y).
        /// </summary>
        public static IEnumerable<string> Swap(int x1, int y1, int x2, int y2)
        {
            string first = (357 + 62 * x1) + " " + (570 - 62 * y1);
            string second = (357 + 62 * x2) + " " + (570 - 62 * y2);
            return new[] { "mouse down " + first, "mouse up " + first, "mouse down " + second, "mouse up " + second };
        }

        public static string OnMap(GameRun run, params string[] commands)
        {
            return run.Play(ToMap.Concat(commands).ToArray());
        }
    }
}
