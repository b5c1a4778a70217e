using System;
using System.IO;

namespace Game.Tests
{
    /// <summary>
    /// A user made from the start whose save a test then edits, and runs from the start to the map.
    /// </summary>
    internal static class Saves
    {
        private static readonly string[] ToMap = { "wait 5", "click ButtonPlay", "wait 6" };

        /// <summary>
        /// Makes the user Alice from the start, then gives her save the progress the test needs (her
        /// horse chosen and tutorials off, so the map opens without the intro and tutorials).
        /// </summary>
        internal static GameRun UserWithSave(Action<UserData> edit)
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

        internal static UserData EditUser(GameRun run, Action<UserData> edit)
        {
            string file = Path.Combine(run.Home, "Documents", "SilverTale", "save.die");
            var saved = (StandaloneSavedData)BinarySaver.Load(file);
            UserData user = saved.Users[saved.CurrentUser];
            edit(user);
            BinarySaver.Save(saved, file);
            return user;
        }

        internal static UserData SavedUser(GameRun run)
        {
            return EditUser(run, u => { });
        }

        internal static string PlayOnMap(GameRun run, params string[] commands)
        {
            string[] all = new string[ToMap.Length + commands.Length];
            ToMap.CopyTo(all, 0);
            commands.CopyTo(all, ToMap.Length);
            return run.Play(all);
        }

        internal static void SetGold(UserData user, int gold)
        {
            user.AddGoldWithoutMessage(gold - user.GetGoldCount());
        }
    }
}
