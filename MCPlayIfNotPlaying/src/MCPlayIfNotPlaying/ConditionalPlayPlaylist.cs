using System;
using MediaCenter;
using PriviTia.COM;
using Logger = prirenix.Utilities.SimpleLogger;

namespace MCPlayIfNotPlaying
{
    /// <summary>
    /// Plays a playlist in a zone, unless Media Center is already playing there.
    /// </summary>
    internal class ConditionalPlayPlaylist
    {
        public string PlaylistPath { get; set; }

        /// <summary>
        /// -1 is the currently active zone.
        /// </summary>
        public int ZoneIndex { get; set; } = -1;

        public bool LaunchMC { get; set; }

        public bool DetachDisplay { get; set; }

        public bool PausedIsNotPlaying { get; set; }

        /// <summary>
        /// True when the playlist was started; false when Media Center is not running (without
        /// LaunchMC) or the zone is playing, or paused unless PausedIsNotPlaying.
        /// </summary>
        public bool ConditionalPlay()
        {
            if (!LaunchMC && !MCCore.IsMCRunning)
            {
                Logger.Instance.AddLogMessage("Media Center is not running.  Use --LaunchMC to start it.");
                return false;
            }

            IMJPlaylistAutomation playlist = MCCore.GetPlaylist(PlaylistPath);
            if (playlist == null)
            {
                throw new ArgumentException("The playlist was not found in Media Center: " + PlaylistPath);
            }

            IMJZoneAutomation zone = MCCore.Instance.GetZones().GetZone(ZoneIndex);
            if (zone == null)
            {
                throw new ArgumentException("Zone Index provided not found: " + ZoneIndex);
            }

            MJPlaybackStates state = zone.GetPlayback().State;
            if (state == MJPlaybackStates.PLAYSTATE_PLAYING || (state == MJPlaybackStates.PLAYSTATE_PAUSED && !PausedIsNotPlaying))
            {
                Logger.Instance.AddLogMessage("Media Center is playing (" + state + ").  The playlist was not started.");
                return false;
            }

            Logger.Instance.AddLogMessage("Playing: " + PlaylistPath);
            MCCore.PlayPlaylist(playlist, ZoneIndex, DetachDisplay);
            return true;
        }
    }
}
