using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The game's manager in the test's own process (once, its saves under a temporary HOME), for rule
    /// tests that drive game classes frame by frame.
    /// </summary>
    public static class InProcess
    {
        public static GameManager Manager()
        {
            if (Singleton<GameManager>.Instance == null)
            {
                string home = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(home, "Documents"));
                Environment.SetEnvironmentVariable("HOME", home);
                new GameObject("GameManager").AddComponent<GameManager>();
            }
            return Singleton<GameManager>.Instance;
        }
    }

    /// <summary>
    /// The replacement statistics server (stubs/StatisticsServer) on a free loopback port; Dispose stops
    /// it and returns what it printed.
    /// </summary>
    public sealed class StatisticsServerRun : IDisposable
    {
        private readonly Process _process;
        private readonly StringBuilder _printed = new StringBuilder();

        public readonly string Address;

        public StatisticsServerRun()
        {
            var start = new ProcessStartInfo("dotnet", "exec \"" + typeof(StatisticsServer).Assembly.Location + "\"")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            _process = Process.Start(start);
            Address = _process.StandardOutput.ReadLine().Substring("listening on ".Length);
        }

        public string Stop()
        {
            Dispose();
            _printed.Append(_process.StandardOutput.ReadToEnd());
            return _printed.ToString();
        }

        public void Dispose()
        {
            if (!_process.HasExited)
            {
                _process.Kill();
                _process.WaitForExit();
            }
        }
    }
}
