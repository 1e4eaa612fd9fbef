/*
 * Runs the built MCPlayIfNotPlaying.exe under mono as a child process, then checks its exit code,
 * its console output and the zone, log and settings state it leaves behind. Each test instance
 * gets its own StandInLibrary, holding two video files in a Road Trip playlist under Groups, and
 * its own temp folder as HOME; Run hands both to the child through environment variables, and the
 * asserts read the library back afterward. Exit code 0 means files were queued, 1 a decline or
 * help, 2 a command line error.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using prirenix.Tests.PriviTia;
using Xunit;

namespace prirenix.Tests.MCPlayIfNotPlaying
{
    /// <summary>
    /// Runs the program as its users do, with mono, on a stand-in library made for each test.
    /// </summary>
    public class ProgramTests
    {
        private readonly StandInLibrary _library = new StandInLibrary();
        /// <summary>
        /// A fresh folder used as the child's HOME, so the user.config that the last test searches
        /// for was written by this instance's runs alone.
        /// </summary>
        private readonly string _home = TestSupport.NewTempDirectory().FullName;
        private readonly string _first;
        private readonly string _second;

        public ProgramTests()
        {
            _first = _library.AddFile("first.ts", "Media Type", "Video");
            _second = _library.AddFile("second.ts", "Media Type", "Video");
            _library.AddPlaylist("Groups", "Road Trip", _first, _second);
        }

        private int Run(string input, out string output, params string[] args)
        {
            string bin = Path.GetDirectoryName(typeof(ProgramTests).Assembly.Location);
            // Each argument is wrapped in double quotes, so a value with a space, such as the Road
            // Trip playlist path, reaches the program as one argument.
            var start = new ProcessStartInfo("mono", "MCPlayIfNotPlaying.exe " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = bin,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["HOME"] = _home;
            start.EnvironmentVariables["MC_STANDIN_LIBRARY"] = _library.Path;
            using (var process = Process.Start(start))
            {
                // The input is written and stdin closed before reading, so a run that waits for a
                // key, as help does, gets the text or end of input instead of hanging.
                process.StandardInput.Write(input);
                process.StandardInput.Close();
                // Output is read to the end before WaitForExit; waiting first could block for good
                // once the child filled the output pipe.
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private int Run(params string[] args)
        {
            string output;
            return Run(string.Empty, out output, args);
        }

        /// <summary>
        /// A copy of sleep named as the player's process stands for a running Media Center.
        /// </summary>
        private static Process StartPlayerProcess()
        {
            string player = Path.Combine(TestSupport.NewTempDirectory().FullName, "Media Center 30");
            File.Copy("/bin/sleep", player);
            // chmod +x makes the copy runnable whatever mode File.Copy gave it; the 600 second
            // sleep outlives the test, which kills it when done.
            Process.Start("chmod", "+x \"" + player + "\"").WaitForExit();
            return Process.Start(new ProcessStartInfo(player, "600") { UseShellExecute = false });
        }

        [Fact]
        public void PlaysThePlaylistWhenTheZoneIsStopped()
        {
            using (Process player = StartPlayerProcess())
            {
                try
                {
                    // With the player process up and no --zone, the playlist's two files go into
                    // zone 1, which is set playing, while zone 0 stays empty.
                    Assert.Equal(0, Run(@"--playlist=Groups\Road Trip"));
                }
                finally
                {
                    player.Kill();
                }
            }
            Assert.Equal(new[] { _library.KeyOf(_first), _library.KeyOf(_second) }, _library.ZoneKeys(1));
            Assert.Equal("PLAYSTATE_PLAYING", _library.ZoneAttribute(1, "state"));
            Assert.Empty(_library.ZoneKeys(0));

            // The player process is gone by now; --LaunchMC lets the run go on anyway, here into
            // zone 0, at position 0 and with the zone marked detached.
            Assert.Equal(0, Run(@"--playlist=Groups\Road Trip", "--zone=0", "--LaunchMC", "--DetachDisplay"));
            Assert.Equal(new[] { _library.KeyOf(_first), _library.KeyOf(_second) }, _library.ZoneKeys(0));
            Assert.Equal("0", _library.ZoneAttribute(0, "position"));
            Assert.Equal("true", _library.ZoneAttribute(0, "detached"));
        }

        [Fact]
        public void DeclinesWhenPlayingPausedOrNotRunning()
        {
            // No player process and no --LaunchMC, so the run declines with 1 and queues nothing.
            Assert.Equal(1, Run(@"--playlist=Groups\Road Trip"));
            Assert.Empty(_library.ZoneKeys(1));

            // A playing zone declines even with --PausedIsNotPlaying, and a paused zone declines
            // unless that flag is given.
            _library.SetZone(1, "PLAYSTATE_PLAYING");
            Assert.Equal(1, Run(@"--playlist=Groups\Road Trip", "--LaunchMC", "--PausedIsNotPlaying"));
            _library.SetZone(1, "PLAYSTATE_PAUSED");
            Assert.Equal(1, Run(@"--playlist=Groups\Road Trip", "--LaunchMC"));
            Assert.Empty(_library.ZoneKeys(1));

            Assert.Equal(0, Run(@"--playlist=Groups\Road Trip", "--LaunchMC", "--PausedIsNotPlaying"));
            Assert.Equal(2, _library.ZoneKeys(1).Length);
        }

        [Fact]
        public void CommandLineErrorsExitWithTwoAndHelpWithOne()
        {
            string output;
            Assert.Equal(2, Run(string.Empty, out output));
            Assert.Contains("No valid --playlist path provided", output);
            // An unknown option, --LaunchMC without a playlist, a non-numeric zone and a playlist
            // absent from the library each exit with 2.
            Assert.Equal(2, Run("--bogus", @"--playlist=Groups\Road Trip"));
            Assert.Equal(2, Run("--LaunchMC"));
            Assert.Equal(2, Run(@"--playlist=Groups\Road Trip", "--zone=abc"));
            Assert.Equal(2, Run("--playlist=Missing", "--LaunchMC"));

            // Help exits with 1 after printing the options and a key prompt; the input x answers
            // that prompt.
            Assert.Equal(1, Run("x", out output, "-h"));
            Assert.Contains("--PausedIsNotPlaying", output);
            Assert.Contains("Press any key to exit.", output);
        }

        [Fact]
        public void FirstRunTurnsOnRotatedLogAndEveryRunWritesTheHeader()
        {
            // This folder is shared with every other run on the machine, so the header lines are
            // counted against those already in today's log.
            string logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "prirenix");
            Directory.CreateDirectory(logFolder);
            string oldLog = Path.Combine(logFolder, "MCPlayIfNotPlaying-Log-20000101.txt");
            File.WriteAllText(oldLog, "old");
            // Back-dated so that the first run's deletion of old logs removes it.
            File.SetLastWriteTime(oldLog, DateTime.Now.AddDays(-30));
            string log = Path.Combine(logFolder, "MCPlayIfNotPlaying-Log-" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
            int before = File.Exists(log) ? File.ReadAllText(log).Split('\n').Count(l => l.Contains("MCPlayIfNotPlaying (by prirenix) v")) : 0;

            string output;
            Run(string.Empty, out output, "-h");
            Assert.Contains("MCPlayIfNotPlaying (by prirenix) v1.0.0", output);
            Assert.False(File.Exists(oldLog));
            string config = File.ReadAllText(Directory.GetFiles(_home, "user.config", SearchOption.AllDirectories).Single());
            Assert.Matches(@"name=""RotateLog""[^<]*<value>True", config);
            Assert.Matches(@"name=""DeleteOldLogs""[^<]*<value>True", config);
            Assert.Matches(@"name=""FirstRunCompleted""[^<]*<value>True", config);

            Run(string.Empty, out output, "-h");
            Assert.Contains("MCPlayIfNotPlaying (by prirenix) v1.0.0", output);
            // Each of the two help runs adds exactly one header line to today's log.
            Assert.Equal(before + 2, File.ReadAllText(log).Split('\n').Count(l => l.Contains("MCPlayIfNotPlaying (by prirenix) v1.0.0")));
        }
    }
}
