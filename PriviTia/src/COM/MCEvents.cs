/*
 * Turns raw three-string notifications into typed .NET events. OnMCEvent only acts when the first
 * string names a command event. It trims the second string, matches it against a fixed set of
 * command names, and builds an event-args object holding the command name without its "MCC: "
 * prefix and, in most cases, the third string. Each match is raised through its own protected
 * virtual On* method. Track, player-state and volume changes use PlayStateChangedEventArgs, the
 * playlist commands use PlaylistChangedEventArgs, and collection, skin and EQ changes use the base
 * MCCEventArgs.
 */
using System;

namespace PriviTia.COM
{
    public partial class MCEvents
    {
        /// <summary>
        /// eventData1 must match exactly, with no trimming, and the comparison is case-sensitive.
        /// Only eventData2 is trimmed, so it must not be null once the first check passes. For
        /// example, " MCC: NOTIFY_VOLUME_CHANGED " trims to a match and raises VolumeChanged with
        /// MCCommand "NOTIFY_VOLUME_CHANGED" and OptionalParameter set to eventData3.
        /// </summary>
        void OnMCEvent(string eventData1, string eventData2, string eventData3)
        {
            // Events of any other type are dropped silently, and no event is raised for them.
            if (eventData1 == "MJEvent type: MCCommand")
            {
                switch (eventData2.Trim())
                {
                    // MCCommand stores the name with its "MCC: " prefix stripped, so subscribers
                    // compare against the bare name.
                    case "MCC: NOTIFY_TRACK_CHANGE":
                        PlayStateChangedEventArgs ptrc = new PlayStateChangedEventArgs();
                        ptrc.MCCommand = "NOTIFY_TRACK_CHANGE";
                        ptrc.OptionalParameter = eventData3;
                        OnTrackChanged(ptrc);
                        break;
                    case "MCC: NOTIFY_PLAYERSTATE_CHANGE":
                        PlayStateChangedEventArgs psc = new PlayStateChangedEventArgs();
                        psc.MCCommand = "NOTIFY_PLAYERSTATE_CHANGE";
                        psc.OptionalParameter = eventData3;
                        OnPlayerStateChanged(psc);
                        break;
                    case "MCC: NOTIFY_VOLUME_CHANGED":
                        PlayStateChangedEventArgs vc = new PlayStateChangedEventArgs();
                        vc.MCCommand = "NOTIFY_VOLUME_CHANGED";
                        vc.OptionalParameter = eventData3;
                        OnVolumeChanged(vc);
                        break;
                    case "MCC: NOTIFY_PLAYLIST_ADDED":
                        PlaylistChangedEventArgs pla = new PlaylistChangedEventArgs();
                        pla.MCCommand = "NOTIFY_PLAYLIST_ADDED";
                        pla.OptionalParameter = eventData3;
                        OnPlaylistAdded(pla);
                        break;
                    case "MCC: NOTIFY_PLAYLIST_INFO_CHANGED":
                        PlaylistChangedEventArgs pic = new PlaylistChangedEventArgs();
                        pic.MCCommand = "NOTIFY_PLAYLIST_INFO_CHANGED";
                        pic.OptionalParameter = eventData3;
                        OnPlaylistInfoChanged(pic);
                        break;
                    case "MCC: NOTIFY_PLAYLIST_FILES_CHANGED":
                        PlaylistChangedEventArgs pfc = new PlaylistChangedEventArgs();
                        pfc.MCCommand = "NOTIFY_PLAYLIST_FILES_CHANGED";
                        pfc.OptionalParameter = eventData3;
                        OnPlaylistFilesChanged(pfc);
                        break;
                    case "MCC: NOTIFY_PLAYLIST_REMOVED":
                        PlaylistChangedEventArgs plr = new PlaylistChangedEventArgs();
                        plr.MCCommand = "NOTIFY_PLAYLIST_REMOVED";
                        plr.OptionalParameter = eventData3;
                        OnPlaylistRemoved(plr);
                        break;
                    case "MCC: NOTIFY_PLAYLIST_PROPERTIES_CHANGED":
                        PlaylistChangedEventArgs ppc = new PlaylistChangedEventArgs();
                        ppc.MCCommand = "NOTIFY_PLAYLIST_PROPERTIES_CHANGED";
                        ppc.OptionalParameter = eventData3;
                        OnPlaylistPropertiesChanged(ppc);
                        break;
                    // eventData3 is discarded here, and OptionalParameter stays null for
                    // subscribers.
                    case "MCC: NOTIFY_PLAYLIST_COLLECTION_CHANGED":
                        MCCEventArgs ppcc = new MCCEventArgs();
                        ppcc.MCCommand = "NOTIFY_PLAYLIST_COLLECTION_CHANGED";
                        OnPlaylistCollectionChanged(ppcc);
                        break;
                    case "MCC: NOTIFY_SKIN_CHANGED":
                        // This command also leaves OptionalParameter null.
                        MCCEventArgs sc = new MCCEventArgs();
                        sc.MCCommand = "NOTIFY_SKIN_CHANGED";
                        OnSkinChanged(sc);
                        break;
                    // The base args type is used, yet eventData3 is still passed along, unlike the
                    // other two MCCEventArgs cases.
                    case "MCC: NOTIFY_EQ_CHANGED":
                        MCCEventArgs eqc = new MCCEventArgs();
                        eqc.MCCommand = "NOTIFY_EQ_CHANGED";
                        eqc.OptionalParameter = eventData3;
                        OnEQChanged(eqc);
                        break;
                    // Unrecognised command names are ignored without raising anything.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Cache for the object built from MCCore.Instance. It is filled on first read of
        /// EventInstance.
        /// </summary>
        private MediaCenter.MCAutomation _eventsInstance;
        /// <summary>
        /// Casts MCCore.Instance to MCAutomation on first access. A null result is not cached, so
        /// the next read tries again. An instance of another type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public MediaCenter.MCAutomation EventInstance
        {
            get
            {
                if (_eventsInstance == null)
                    _eventsInstance = (MediaCenter.MCAutomation)MCCore.Instance;
                return _eventsInstance;
            }
        }

        /// <summary>
        /// InitializeMCEvents runs inside the constructor, so it has finished before any caller can
        /// subscribe to the events below.
        /// </summary>
        public MCEvents()
        {
            InitializeMCEvents();
        }

        /// <summary>
        /// Each On* method copies the event delegate into a local before the null check. If the
        /// last subscriber detaches between the check and the call, the call still uses the
        /// non-null copy. Handlers run synchronously on whichever thread called OnMCEvent. Derived
        /// classes can override these methods to intercept or suppress an event.
        /// </summary>
        public event EventHandler<PlayStateChangedEventArgs> TrackChanged;
        protected virtual void OnTrackChanged(PlayStateChangedEventArgs e)
        {
            EventHandler<PlayStateChangedEventArgs> handler = TrackChanged;
            if (handler != null)
                handler(this, e);
        }
        public event EventHandler<PlayStateChangedEventArgs> PlayerStateChanged;
        protected virtual void OnPlayerStateChanged(PlayStateChangedEventArgs e)
        {
            EventHandler<PlayStateChangedEventArgs> handler = PlayerStateChanged;
            if (handler != null)
                handler(this, e);
        }
        public event EventHandler<PlayStateChangedEventArgs> VolumeChanged;
        protected virtual void OnVolumeChanged(PlayStateChangedEventArgs e)
        {
            EventHandler<PlayStateChangedEventArgs> handler = VolumeChanged;
            if (handler != null)
                handler(this, e);
        }
        public event EventHandler<PlaylistChangedEventArgs> PlaylistAdded;
        protected virtual void OnPlaylistAdded(PlaylistChangedEventArgs e)
        {
            EventHandler<PlaylistChangedEventArgs> handler = PlaylistAdded;
            if (handler != null)
                handler(this, e);
        }
        public event EventHandler<PlaylistChangedEventArgs> PlaylistInfoChanged;
        protected virtual void OnPlaylistInfoChanged(PlaylistChangedEventArgs e)
        {
            EventHandler<PlaylistChangedEventArgs> handler = PlaylistInfoChanged;
            if (handler != null)
                handler(this, e);
        }
        public event EventHandler<PlaylistChangedEventArgs> PlaylistFilesChanged;
        protected virtual void OnPlaylistFilesChanged(PlaylistChangedEventArgs e)
        {
            EventHandler<PlaylistChangedEventArgs> handler = PlaylistFilesChanged;
            if (handler != null)
                handler(this, e);
        }
        public event EventHandler<PlaylistChangedEventArgs> PlaylistRemoved;
        protected virtual void OnPlaylistRemoved(PlaylistChangedEventArgs e)
        {
            EventHandler<PlaylistChangedEventArgs> handler = PlaylistRemoved;
            if (handler != null)
                handler(this, e);
        }
        public event EventHandler<PlaylistChangedEventArgs> PlaylistPropertiesChanged;
        protected virtual void OnPlaylistPropertiesChanged(PlaylistChangedEventArgs e)
        {
            EventHandler<PlaylistChangedEventArgs> handler = PlaylistPropertiesChanged;
            if (handler != null)
                handler(this, e);
        }
        /// <summary>
        /// Subscribers to this event always receive a null OptionalParameter.
        /// </summary>
        public event EventHandler<MCCEventArgs> PlaylistCollectionChanged;
        protected virtual void OnPlaylistCollectionChanged(MCCEventArgs e)
        {
            EventHandler<MCCEventArgs> handler = PlaylistCollectionChanged;
            if (handler != null)
                handler(this, e);
        }
        /// <summary>
        /// Raised with OptionalParameter null, as set in OnMCEvent.
        /// </summary>
        public event EventHandler<MCCEventArgs> SkinChanged;
        protected virtual void OnSkinChanged(MCCEventArgs e)
        {
            EventHandler<MCCEventArgs> handler = SkinChanged;
            if (handler != null)
                handler(this, e);
        }
        /// <summary>
        /// Unlike the other two MCCEventArgs events, this one carries eventData3 in
        /// OptionalParameter.
        /// </summary>
        public event EventHandler<MCCEventArgs> EQChanged;
        protected virtual void OnEQChanged(MCCEventArgs e)
        {
            EventHandler<MCCEventArgs> handler = EQChanged;
            if (handler != null)
                handler(this, e);
        }
    }

    #region EventArgs
    /// <summary>
    /// MCCommand holds the command name without the "MCC: " prefix. OptionalParameter holds the raw
    /// third notification string, or null for the collection and skin commands.
    /// </summary>
    public class MCCEventArgs : EventArgs
    {
        public string MCCommand { get; set; }
        public string OptionalParameter { get; set; }
    }   

    /// <summary>
    /// Adds no members. It exists so that track, player-state and volume handlers get their own
    /// argument type.
    /// </summary>
    public class PlayStateChangedEventArgs : MCCEventArgs
    {
    }

    /// <summary>
    /// Adds no members. It groups the five playlist notifications under one argument type.
    /// </summary>
    public class PlaylistChangedEventArgs : MCCEventArgs
    {
    }
    #endregion
}
