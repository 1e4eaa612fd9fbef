// Stand-in for Media Center's zones: each zone's play state and Playing Now, kept in the library
// file; play, stop and track changes are told through the automation object's event.
using System.Linq;
using System.Xml.Linq;

namespace MediaCenter
{
    internal class MJZones : IMJZonesAutomation
    {
        private readonly MCAutomation _owner;

        public MJZones(MCAutomation owner)
        {
            _owner = owner;
        }

        public int GetNumberZones()
        {
            return LibraryFile.Load().Elements("Zone").Count();
        }

        /// <summary>
        /// -1 is the current zone; an index past the last zone gives null.
        /// </summary>
        public IMJZoneAutomation GetZone(int nIndex)
        {
            XElement library = LibraryFile.Load();
            XElement zone = LibraryFile.Zone(library, nIndex);
            if (zone == null)
            {
                return null;
            }
            return new MJZone(_owner, library.Elements("Zone").ToList().IndexOf(zone));
        }
    }

    internal class MJZone : IMJZoneAutomation, IMJPlaybackAutomation, IMJCurPlaylistAutomation
    {
        private readonly MCAutomation _owner;
        private readonly int _index;

        public MJZone(MCAutomation owner, int index)
        {
            _owner = owner;
            _index = index;
        }

        private T Read<T>(System.Func<XElement, T> read)
        {
            return read(LibraryFile.Zone(LibraryFile.Load(), _index));
        }

        private void Write(System.Action<XElement> write)
        {
            LibraryFile.Change(library => write(LibraryFile.Zone(library, _index)));
        }

        public IMJPlaybackAutomation GetPlayback()
        {
            return this;
        }

        public IMJCurPlaylistAutomation GetCurPlaylist()
        {
            return this;
        }

        public MJPlaybackStates State
        {
            get { return Read(zone => (MJPlaybackStates)System.Enum.Parse(typeof(MJPlaybackStates), (string)zone.Attribute("state"))); }
            set { Write(zone => zone.SetAttributeValue("state", value)); }
        }

        public void Play()
        {
            if (Read(zone => !zone.Elements("Item").Any()))
            {
                return;
            }
            State = MJPlaybackStates.PLAYSTATE_PLAYING;
            _owner.Notify("MCC: NOTIFY_PLAYERSTATE_CHANGE", _index.ToString());
            _owner.Notify("MCC: NOTIFY_TRACK_CHANGE", _index.ToString());
        }

        public void Stop()
        {
            State = MJPlaybackStates.PLAYSTATE_STOPPED;
            _owner.Notify("MCC: NOTIFY_PLAYERSTATE_CHANGE", _index.ToString());
        }

        /// <summary>
        /// Moving to another file while playing is a track change.
        /// </summary>
        public int Position
        {
            get { return Read(zone => (int?)zone.Attribute("position") ?? 0); }
            set
            {
                bool changed = Position != value;
                Write(zone => zone.SetAttributeValue("position", value));
                if (changed && State == MJPlaybackStates.PLAYSTATE_PLAYING)
                {
                    _owner.Notify("MCC: NOTIFY_TRACK_CHANGE", _index.ToString());
                }
            }
        }

        public void RemoveAllFiles()
        {
            Write(zone => zone.Elements("Item").Remove());
        }

        public void AddFileByKey(int key, int position)
        {
            Write(zone =>
            {
                var item = new XElement("Item", new XAttribute("key", key));
                XElement at = zone.Elements("Item").ElementAtOrDefault(position);
                if (at == null)
                {
                    zone.Add(item);
                }
                else
                {
                    at.AddBeforeSelf(item);
                }
            });
        }
    }
}
