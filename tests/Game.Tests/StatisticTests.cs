/*
 * Wins level 4 in an editor run whose settings point statistics at a given address, then checks
 * the statistic window's send button and what was received. StatisticsServerRun starts a child
 * process that listens on loopback and prints each request it gets. Stop kills it and returns that
 * printout, which is matched against the posted fields. The failure test uses a port that was just
 * free and then released, so no server listens there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Game.Tests
{
    public class StatisticTests
    {
        /// <summary>
        /// Level 4 won in the editor, the statistic window's send button pressed: what the window shows
        /// before and after, and what the run printed.
        /// </summary>
        private static List<string> WinAndSend(string server)
        {
            // The address is passed as a "name=value" setting, next to the editor setting, to a
            // run prepared by LevelRuns.Before to stand just before level 4.
            using (GameRun run = LevelRuns.Before(4, u => { }, GameRun.Editor, ServerStatistic.SERVER_SETTING + "=" + server))
            {
                // The asserts read screen 1 as the window before sending and screen 2 as the
                // button after the click.
                return GameRun.Screens(Saves.OnMap(run, LevelRuns.Play(4, LevelRuns.Finish.Concat(new[]
                {
                    "wait 6", "screen statistic_window", "click StatisticWindowSendServerButton", "wait 1", "screen StatisticWindowSendServerButton"
                }).ToArray())));
            }
        }

        [Fact]
        public void TheStatisticWindowSendsTheLevelsSessionToTheServerSetInTheSettings()
        {
            using (var server = new StatisticsServerRun())
            {
                List<string> screens = WinAndSend(server.Address);

                Assert.Contains("StatisticWindowSendServerButton [button]\n    Text \"Send statistics\"", screens[1]);
                Assert.Contains("StatisticWindowSendServerButton [button, off]\n  Text \"Statistics sent\"", screens[2]);
                // The pattern needs the POST line first, then level name, number, win flag and
                // user in that order, one or more other numeric fields, and scores last.
                Assert.Matches("^POST /\n  levelname=level_4\n  levelnumber=4\n  iswin=1\n  user=Alice\n(  \\w+=\\d+\n)+  scores=\\d+\n", server.Stop());
            }
        }

        [Fact]
        public void WithNoServerListeningTheSendFailsAndMayBeTriedAgain()
        {
            // Port 0 lets the OS pick a free port; once the listener stops, that address has
            // nothing listening unless something takes it in between.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string closed = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();

            // The button stays on with "Sending failed", so the send can be pressed again.
            Assert.Contains("StatisticWindowSendServerButton [button]\n  Text \"Sending failed\"", WinAndSend(closed)[2]);
        }
    }

    /// <summary>
    /// The replacement statistics server (stubs/StatisticsServer) on a free loopback port; Stop ends it
    /// and returns what it printed.
    /// </summary>
    public sealed class StatisticsServerRun : IDisposable
    {
        private readonly Process _process;

        /// <summary>
        /// Taken from the server's first output line, after the "listening on " prefix.
        /// </summary>
        public readonly string Address;

        public StatisticsServerRun()
        {
            // dotnet exec runs the assembly holding StatisticsServer; standard output is
            // redirected so the address and the requests can be read.
            var start = new ProcessStartInfo("dotnet", "exec \"" + typeof(StatisticsServer).Assembly.Location + "\"")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            _process = Process.Start(start);
            // ReadLine blocks until the first line arrives, so the constructor returns only after
            // the server has printed its address.
            Address = _process.StandardOutput.ReadLine().Substring("listening on ".Length);
        }

        public string Stop()
        {
            // The process is ended first, so ReadToEnd returns once its output closes instead of
            // waiting on a live server.
            Dispose();
            return _process.StandardOutput.ReadToEnd();
        }

        public void Dispose()
        {
            // The HasExited check lets Dispose run again after Stop without killing an ended
            // process.
            if (!_process.HasExited)
            {
                _process.Kill();
                _process.WaitForExit();
            }
        }
    }
}
