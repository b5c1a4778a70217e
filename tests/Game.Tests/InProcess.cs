using System;
using System.IO;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The game's manager made in the test's own process, once, with its saves under a temporary HOME.
    /// </summary>
    public static class InProcess
    {
        public static PlayerSettings Settings()
        {
            return Manager().Settings;
        }

        public static GameManager Manager()
        {
            if (GameManager.Instance == null)
            {
                string home = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(home, "Documents"));
                Environment.SetEnvironmentVariable("HOME", home);
                new GameObject("GameManager").AddComponent<GameManager>();
            }
            return GameManager.Instance;
        }
    }
}
