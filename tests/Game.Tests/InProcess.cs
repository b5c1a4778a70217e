using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The game's manager made in the test's own process, once, with its saves under a temporary HOME;
    /// boards built there from a map's text and driven frame by frame.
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

        /// <summary>
        /// A board of the map with those strategies, in play, under the manager and a main camera.
        /// </summary>
        public static MatchBoard Board(string tmx, LevelType levelType, params IBoardStrategy[] strategies)
        {
            Manager();
            if (Camera.main == null)
            {
                new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            }
            var board = new MatchBoard();
            var map = new X_UniTMX.Map("test", tmx, string.Empty, new GameObject("Board"), null, new Material(), 0, true, null);
            foreach (IBoardStrategy strategy in strategies)
            {
                board.AddBoardStrategy(strategy);
            }
            board.Init(map, null, levelType);
            board.BoardState = GameBoardState.GBS_Normal;
            return board;
        }

        public static void Run(MatchBoard board, float seconds)
        {
            for (float time = 0f; time < seconds; time += 1f / 30f)
            {
                board.Update(1f / 30f);
                EngineLoop.Frame();
            }
        }

        /// <summary>
        /// Records the values the board sets.
        /// </summary>
        public sealed class Recorder : IBoardStrategy
        {
            public readonly List<BoardValueType> Values = new List<BoardValueType>();

            public void OnInit(MatchBoard board)
            {
            }

            public void OnUnInit()
            {
            }

            public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
            {
            }

            public void Update(MatchBoard board, float dt)
            {
            }

            public void OnLevelComplete(MatchBoard board)
            {
            }

            public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
            {
                Values.Add(type);
            }
        }
    }
}
