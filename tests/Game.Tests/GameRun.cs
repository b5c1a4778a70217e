using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Game.Tests
{
    /// <summary>
    /// Runs the program from its start, as a person does: a commands file, a fresh HOME (kept between
    /// runs of one instance, so a second run finds the first one's saves), the output read back.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public readonly string Home = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The setting that makes a run play the Unity editor, where the level list, the scripted play
        /// report and the statistics' send button show.
        /// </summary>
        public const string Editor = "UNITY_EDITOR=1";

        private readonly string[] _settings;

        /// <summary>
        /// SETTINGS ("UNITY_EDITOR=1") are environment variables of each run.
        /// </summary>
        public GameRun(params string[] settings)
        {
            _settings = settings;
            Directory.CreateDirectory(Home);
        }

        public string Play(params string[] commands)
        {
            string file = Path.Combine(Home, "commands.txt");
            File.WriteAllLines(file, commands);
            var start = new ProcessStartInfo("dotnet", "exec \"" + typeof(GameStart).Assembly.Location + "\" \"" + file + "\"")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.Environment["HOME"] = Home;
            foreach (string setting in _settings)
            {
                start.Environment[setting.Split('=')[0]] = setting.Substring(setting.IndexOf('=') + 1);
            }
            using (Process p = Process.Start(start))
            {
                string output = p.StandardOutput.ReadToEnd();
                string errors = p.StandardError.ReadToEnd();
                p.WaitForExit();
                return output + errors;
            }
        }

        /// <summary>
        /// What each `screen` command of the output printed, in order.
        /// </summary>
        public static List<string> Screens(string output)
        {
            return output.Split("> screen").Skip(1).ToList();
        }

        /// <summary>
        /// The output from the last run of the command on.
        /// </summary>
        public static string After(string output, string command)
        {
            return output.Substring(output.LastIndexOf("> " + command));
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Home, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
