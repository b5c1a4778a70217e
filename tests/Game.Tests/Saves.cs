using System;
using System.IO;

namespace Game.Tests
{
    /// <summary>
    /// The user Alice made from the start, her save edited between runs, and runs that go on to the
    /// map.
    /// </summary>
    public static class Saves
    {
        private static readonly string[] ToMap = { "wait 5", "click ButtonPlay", "wait 6" };

        /// <summary>
        /// Makes Alice in a first run, then gives her save the progress the test needs (her horse
        /// chosen and tutorials off, so the map opens without the intro and tutorials).
        /// </summary>
        public static GameRun UserWithSave(Action<UserData> edit)
        {
            var run = new GameRun();
            run.Play("wait 5", "type InputField Alice", "click NewUserButtonOkForce", "wait 1");
            EditUser(run, u =>
            {
                u.HorseType = 0;
                u.Tutorials = false;
                edit(u);
            });
            return run;
        }

        /// <summary>
        /// Edits Alice's save and returns her data as saved.
        /// </summary>
        public static UserData EditUser(GameRun run, Action<UserData> edit)
        {
            string file = Path.Combine(run.Home, "Documents", "SilverTale", "save.die");
            var saved = (StandaloneSavedData)BinarySaver.Load(file);
            UserData user = saved.Users[saved.CurrentUser];
            edit(user);
            BinarySaver.Save(saved, file);
            return user;
        }

        /// <summary>
        /// Levels 1 to last won with two stars each, as the saves of the wins hold them.
        /// </summary>
        public static void WonUpTo(UserData user, int last)
        {
            for (int i = 1; i <= last; i++)
            {
                user.MapPointsData[i.ToString()] = new MapPointData { Id = i.ToString(), State = (int)MapPointState.MPS_COMPLETED, Stars = 2, AnimationShowed = true, NormalModeEnded = true };
            }
            user.Stars = 2 * last;
        }

        public static UserData User(GameRun run)
        {
            return EditUser(run, u => { });
        }

        /// <summary>
        /// A run from the start to the map, then the commands.
        /// </summary>
        public static string PlayOnMap(GameRun run, params string[] commands)
        {
            string[] all = new string[ToMap.Length + commands.Length];
            ToMap.CopyTo(all, 0);
            commands.CopyTo(all, ToMap.Length);
            return run.Play(all);
        }
    }
}
