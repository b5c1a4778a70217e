using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StatisticTests
    {
        /// <summary>
        /// Posts the session the way the statistic window's send button does, with the server setting
        /// given; returns whether the send was reported ok.
        /// </summary>
        private static bool Post(string server)
        {
            bool? ok = null;
            EventController.MethodContainer onOk = e => ok = true;
            EventController.MethodContainer onFail = e => ok = false;
            EventManager.OnStatisticSendOk += onOk;
            EventManager.OnStatisticSendFail += onFail;
            Environment.SetEnvironmentVariable(ServerStatistic.SERVER_SETTING, server);
            try
            {
                InProcess.Manager().ServerStatistic.PostSessionToServer();
            }
            finally
            {
                Environment.SetEnvironmentVariable(ServerStatistic.SERVER_SETTING, null);
                EventManager.OnStatisticSendOk -= onOk;
                EventManager.OnStatisticSendFail -= onFail;
            }
            return ok.Value;
        }

        [Fact]
        public void ALevelsSessionDataGoesToTheStatisticsServerSetInTheSettings()
        {
            GameManager manager = InProcess.Manager();
            manager.Player.CurrentLevelNumber = 1;
            X_UniTMX.Map level = null;
            MapLoader loader = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Map"))).AddComponent<MapLoader>();
            loader.LoadMap("level_1", m => level = m);
            new MatchBoard().Init(level, null, LevelType.Normal);
            UnityEngine.Object.Destroy(loader.gameObject);
            manager.ServerStatistic.SetSessionData("scores", "1200");
            using (var server = new StatisticsServerRun())
            {
                Assert.True(Post(server.Address));
                Assert.Contains("POST /\n  levelname=level_1\n  levelnumber=1\n  iswin=0\n  scores=1200\n", server.Stop());
            }
        }

        [Fact]
        public void WithoutAServerSetOrWithNoneListeningTheSendFails()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string closed = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            Assert.False(Post(null));
            Assert.False(Post(closed));
        }
    }

    /// <summary>
    /// The replacement statistics server (stubs/StatisticsServer) on a free loopback port; Stop ends it
    /// and returns what it printed.
    /// </summary>
    public sealed class StatisticsServerRun : IDisposable
    {
        private readonly Process _process;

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
            return _process.StandardOutput.ReadToEnd();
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
