/*
 * Drives the static MCCore facade against the library file that a fresh StandInLibrary writes,
 * then reads that file back to check what each call changed: version details and async loading,
 * playlist lookup and playback into zones, player events, library switching and quitting,
 * network-library detection, file fields and registry values. The field initializer runs before
 * the constructor body, so MC_STANDIN_LIBRARY already names the new file when MCCore is first
 * touched. MCCore keeps its settings in static members, so the constructor resets logging and the
 * timeout for every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using PriviTia.COM;
using Xunit;

namespace prirenix.Tests.PriviTia
{
    public class MCCoreTests
    {
        private readonly StandInLibrary _library = new StandInLibrary();

        public MCCoreTests()
        {
            TestSupport.ResetLogging();
            // ConnectionTimeout is static, so it is set here for every test rather than keeping
            // the 5000 that WindowCommandsAndLauncherReachThePlayer sets.
            MCCore.ConnectionTimeout = 100;
        }

        [Fact]
        public void ConnectsAndReadsVersion()
        {
            Assert.NotNull(MCCore.Instance);
            Assert.True(MCCore.IsMCInstanceAvailable());
            Assert.Equal("30.0.12", MCCore.VersionString);
            Assert.Equal(30, MCCore.MajorVersion);
            Assert.Equal(0, MCCore.MinorVersion);
            Assert.Equal(12, MCCore.BuildVersion);
            Assert.Equal("MC30.exe", MCCore.MCLauncher);

            var loaded = new ManualResetEventSlim();
            var loader = new MCCore.AsyncLoader();
            loader.AsyncLoadCompleted += (sender, e) => loaded.Set();
            loader.LoadAsync();
            // Wait returns false after ten seconds without the completion event, so a load that
            // never finishes fails rather than hangs.
            Assert.True(loaded.Wait(10000));
        }

        [Fact]
        public void PlaylistsArePlayedInTheirZone()
        {
            Assert.Null(MCCore.GetMCPlaylistNames());
            string first = _library.AddFile("first.ts", "Media Type", "Video");
            string second = _library.AddFile("second.ts", "Media Type", "Video");
            // AddFile numbered first as key 1 and second as key 2; listing second first makes the
            // zone expected to hold 2 then 1.
            _library.AddPlaylist("Groups", "Road Trip", second, first);
            _library.AddPlaylist("", "Alpha", first);

            Assert.Equal(new[] { "Alpha", @"Groups\Road Trip" }, MCCore.GetMCPlaylistNames());
            var playlist = MCCore.GetPlaylist(@"groups\ROAD trip");
            Assert.Equal("Road Trip", playlist.Name);
            Assert.Null(MCCore.GetPlaylist("Missing"));

            MCCore.PlayPlaylist(playlist, 0, false);
            Assert.Equal(new[] { _library.KeyOf(second), _library.KeyOf(first) }, _library.ZoneKeys(0));
            Assert.Equal("0", _library.ZoneAttribute(0, "position"));
            Assert.Equal("PLAYSTATE_PLAYING", _library.ZoneAttribute(0, "state"));
            Assert.Null(_library.ZoneAttribute(0, "detached"));

            // Index -1 is expected to act on zone 1, the currentZone in StandInLibrary's file;
            // only zones 0 and 1 exist, so index 2 fails below.
            MCCore.PlayPlaylist(playlist, -1, true);
            Assert.Equal("PLAYSTATE_PLAYING", _library.ZoneAttribute(1, "state"));
            Assert.Equal("true", _library.ZoneAttribute(1, "detached"));

            Assert.Throws<ArgumentException>(() => MCCore.PlayPlaylist(playlist, 2, false));
        }

        [Fact]
        public void EventsFollowPlayStopAndTrackChanges()
        {
            string file = _library.AddFile("one.ts", "Media Type", "Video");
            _library.AddFile("two.ts", "Media Type", "Video");
            _library.AddPlaylist("", "List", file);
            var events = new MCEvents();
            var seen = new List<string>();
            events.PlayerStateChanged += (sender, e) => seen.Add("state:" + e.MCCommand);
            events.TrackChanged += (sender, e) => seen.Add("track:" + e.MCCommand);
            events.VolumeChanged += (sender, e) => seen.Add("volume");

            MCCore.PlayPlaylist(MCCore.GetPlaylist("List"), 0, false);
            // Starting playback is expected to raise two player-state notices, then one track
            // notice, and no volume event.
            Assert.Equal(new[] { "state:NOTIFY_PLAYERSTATE_CHANGE", "state:NOTIFY_PLAYERSTATE_CHANGE", "track:NOTIFY_TRACK_CHANGE" }, seen);

            seen.Clear();
            // OnMCEvent is private, so reflection feeds it a command other than the ones these
            // handlers follow; nothing should be recorded.
            typeof(MCEvents).GetMethod("OnMCEvent", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(events, new object[] { "MJEvent type: MCCommand", "MCC: NOTIFY_UNKNOWN", "" });
            Assert.Empty(seen);
        }

        [Fact]
        public void WindowCommandsAndLauncherReachThePlayer()
        {
            MCCore.ConnectionTimeout = 5000;
            MCCore.BackupLibrary();
            Assert.True(File.Exists(_library.Path + ".bak"));

            Assert.True(MCCore.LoadLibrary("Main Library", true));
            Assert.True(MCCore.LoadLibrary("Other Library", true));
            string name = null, folder = null;
            MCCore.Instance.GetLibrary(ref name, ref folder);
            Assert.Equal("Other Library", name);
            Assert.False(MCCore.IsNetworkLibrary());

            // Quitting is expected to leave a Command element in the library file with the checked
            // id and parameter, after which the player is no longer available.
            MCCore.QuitMC(true);
            Assert.Contains(_library.Load().Elements("Command"), c => (string)c.Attribute("id") == "20007" && (string)c.Attribute("parameter") == "2");
            Assert.False(MCCore.IsMCInstanceAvailable());
            Assert.True(MCCore.WaitForMCToExit());

            // QuitMCWhenDone is static, so it is cleared right after the one LoadLibrary call it
            // is meant to affect; that call adds the second quit command counted below.
            MCCore.QuitMCWhenDone = true;
            MCCore.LoadLibrary("Main Library");
            MCCore.QuitMCWhenDone = false;
            Assert.Equal(2, _library.Load().Elements("Command").Count(c => (string)c.Attribute("id") == "20007"));
            Assert.Throws<ArgumentException>(() => MCCore.RunMCCommandLine("Library", "x"));
        }

        [Fact]
        public void NetworkLibraryIsKnownByItsFolder()
        {
            var library = _library.Load();
            // A drive path ending in Connected Library\Server counts as a network library; the
            // same tail without a drive does not. Saving this loaded copy leaves StandInLibrary's
            // own element unchanged.
            library.SetAttributeValue("folder", @"C:\Users\me\Connected Library\Server");
            library.Save(_library.Path);
            Assert.True(MCCore.IsNetworkLibrary());
            library.SetAttributeValue("folder", @"\Connected Library\Server");
            library.Save(_library.Path);
            Assert.False(MCCore.IsNetworkLibrary());
        }

        [Fact]
        public void FieldsFileListsAndRegistry()
        {
            // Fields go in as name, value pairs; with Filename added the entry has exactly the
            // four fields expected below.
            string file = _library.AddFile("song.mp3", "Media Type", "Audio", "Custom Field", "x", "Comment", "note");
            string missing = Path.Combine(_library.Folder.FullName, "missing.mp3");

            Assert.Contains("Custom Field", MCCore.GetAllFields());
            Assert.Contains("Artist", MCCore.GetAllFields());
            var valid = MCCore.GetAllValidFields(file);
            Assert.Equal(new[] { "Filename", "Comment", "Media Type", "Custom Field" }.OrderBy(f => f), valid.Keys.OrderBy(f => f));
            Assert.Null(MCCore.GetAllValidFields(missing));
            MCCore.PrintAllValidFields(file);

            // Without the flag both names come back, giving 2; with true only the name that has a
            // library entry remains.
            Assert.Equal(2, MCCore.GetMCFileList(new List<string> { file, missing }).Count);
            Assert.Equal(file, MCCore.GetMCFileList(new List<string> { file, missing }, true).Single().Filename);
            Assert.Single(MCCore.GetMCFileList(new List<int> { _library.KeyOf(file), 99 }, true));
            Assert.Equal(1, MCCore.GetMCFilesFromList(new List<string> { file, missing }).GetNumberFiles());

            Assert.True(MCCore.ForceSaveToTag(file));
            Assert.Equal("note", MCCore.Instance.GetFile(file).Comment);
            Assert.False(MCCore.ForceSaveToTag(missing));
            Assert.False(MCCore.ForceSaveToTag(new List<string> { file, missing }));

            // SetValue creates the Properties key under the current user when absent;
            // CheckRegistryKey returns null for a value name that is not there.
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\J. River\Media Center 30\Properties", "Test Value", "stored");
            Assert.Equal("stored", MCCore.CheckRegistryKey("Properties", "Test Value"));
            Assert.Null(MCCore.CheckRegistryKey("Properties", "Absent"));
        }
    }
}
