// Stand-in for Media Center's automation class and the objects it hands out. Each object reads
// the library file (LibraryFile) at each call, so it always sees the current state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace MediaCenter
{
    [ComVisible(true)]
    [ProgId("MediaJukebox Application")]
    public class MCAutomation : IMJAutomation
    {
        /// <summary>
        /// The automation interface version that the player offers.
        /// </summary>
        public int IVersion
        {
            get { return 2; }
        }

        /// <summary>
        /// Raised on play, stop and track changes made through this object.
        /// </summary>
        public event MJEventHandler MJEvent;

        internal void Notify(string command, string parameter)
        {
            MJEvent?.Invoke("MJEvent type: MCCommand", command, parameter);
        }

        public IMJZonesAutomation GetZones()
        {
            return new MJZones(this);
        }

        public IMJVersionAutomation GetVersion()
        {
            return new MJVersion((string)LibraryFile.Load().Attribute("version"));
        }

        public int GetWindowHandle()
        {
            return Window.Handle;
        }

        public void GetLibrary(ref string libraryName, ref string libraryFolder)
        {
            XElement library = LibraryFile.Load();
            libraryName = (string)library.Attribute("name");
            libraryFolder = (string)library.Attribute("folder");
        }

        public IMJFieldsAutomation GetFields()
        {
            XElement library = LibraryFile.Load();
            IEnumerable<string> used = library.Elements("File").Elements("Field").Select(f => (string)f.Attribute("name"));
            return new MJFields(LibraryFile.DefaultFields.Union(used).ToList());
        }

        public IMJFileAutomation GetFile(string filename)
        {
            XElement file = LibraryFile.FindFile(LibraryFile.Load(), filename);
            return new MJFile(file == null ? 0 : (int)file.Attribute("key"));
        }

        public IMJFileAutomation GetFileByKey(int key)
        {
            return new MJFile(LibraryFile.FindFile(LibraryFile.Load(), key) == null ? 0 : key);
        }

        /// <summary>
        /// A file already in the library is returned as it is; one missing from disk comes back
        /// empty.
        /// </summary>
        public IMJFileAutomation ImportFile(string filename)
        {
            return LibraryFile.Change(library =>
            {
                XElement file = LibraryFile.FindFile(library, filename);
                if (file == null && File.Exists(filename))
                {
                    file = LibraryFile.Import(library, filename);
                }
                return new MJFile(file == null ? 0 : (int)file.Attribute("key"));
            });
        }

        public IMJFilesAutomation CreateFiles()
        {
            return new MJFiles(new List<int>());
        }

        public IMJPlaylistsAutomation GetPlaylists()
        {
            return new MJPlaylists();
        }
    }

    internal class MJVersion : IMJVersionAutomation
    {
        private readonly Version _version;

        public MJVersion(string version)
        {
            Version = version;
            _version = new Version(version);
        }

        public string Version { get; private set; }
        public int Major { get { return _version.Major; } }
        public int Minor { get { return _version.Minor; } }
        public int Build { get { return _version.Build; } }
    }

    /// <summary>
    /// A library entry by its key; key 0 stands for a file that is not in the library, whose
    /// Filename is empty.
    /// </summary>
    internal class MJFile : IMJFileAutomation
    {
        private readonly int _key;

        public MJFile(int key)
        {
            _key = key;
        }

        private XElement Entry(XElement library)
        {
            return _key == 0 ? null : LibraryFile.FindFile(library, _key);
        }

        public string Filename
        {
            get { return Get("Filename", false) ?? string.Empty; }
        }

        public string Comment
        {
            get { return Get("Comment", false); }
            set { Set("Comment", value); }
        }

        /// <summary>
        /// Null for a field that the file has never had, or a file not in the library.
        /// </summary>
        public string Get(string field, bool formatted)
        {
            // The formatted flag is ignored here and the stored text comes back either way,
            // whereas Media Center gives the display form of the value when it is true.
            XElement file = Entry(LibraryFile.Load());
            return file == null ? null : LibraryFile.FieldValue(file, field);
        }

        public void Set(string field, string value)
        {
            LibraryFile.Change(library =>
            {
                XElement file = Entry(library);
                if (file != null)
                {
                    LibraryFile.SetField(file, field, value);
                }
            });
        }

        public void SetNoDirty(string field, string value)
        {
            // Does just what Set does in this stub; in Media Center, SetNoDirty changes the value
            // without marking the file as having changes still to be saved to its tag.
            Set(field, value);
        }

        /// <summary>
        /// The stand-in keeps every field in the library file, so there is no tag to write.
        /// </summary>
        public void SaveToTag()
        {
        }

        /// <summary>
        /// Reads the file's own properties from disk again.
        /// </summary>
        public void UpdateFromFile(bool refreshTags, bool refreshProperties)
        {
            LibraryFile.Change(library =>
            {
                XElement file = Entry(library);
                if (file != null && File.Exists(LibraryFile.FieldValue(file, "Filename")))
                {
                    LibraryFile.ReadProperties(file, new FileInfo(LibraryFile.FieldValue(file, "Filename")));
                }
            });
        }

        public int GetKey()
        {
            return _key;
        }

        /// <summary>
        /// Removes the entry from the library, its playlists and the zones' Playing Now, not from
        /// disk.
        /// </summary>
        public bool SilentDeleteFile()
        {
            return LibraryFile.Change(library =>
            {
                XElement file = Entry(library);
                if (file == null)
                {
                    return false;
                }
                file.Remove();
                library.Descendants("Item").Where(i => (int)i.Attribute("key") == _key).Remove();
                return true;
            });
        }

        public string GetAvailableFilename()
        {
            return Filename;
        }
    }

    internal class MJFiles : IMJFilesAutomation
    {
        private readonly List<int> _keys;

        public MJFiles(List<int> keys)
        {
            _keys = keys;
        }

        public int GetNumberFiles()
        {
            return _keys.Count;
        }

        public IMJFileAutomation GetFile(int index)
        {
            return new MJFile(_keys[index]);
        }

        public void AddFile(string filename)
        {
            XElement file = LibraryFile.FindFile(LibraryFile.Load(), filename);
            if (file != null)
            {
                _keys.Add((int)file.Attribute("key"));
            }
        }

        public void AddFileByKey(int key)
        {
            if (LibraryFile.FindFile(LibraryFile.Load(), key) != null)
            {
                _keys.Add(key);
            }
        }
    }

    internal class MJPlaylists : IMJPlaylistsAutomation
    {
        public int GetNumberPlaylists()
        {
            return LibraryFile.Load().Elements("Playlist").Count();
        }

        public IMJPlaylistAutomation GetPlaylist(int index)
        {
            XElement playlist = LibraryFile.Load().Elements("Playlist").ElementAt(index);
            return new MJPlaylist((string)playlist.Attribute("path") ?? string.Empty, (string)playlist.Attribute("name"));
        }
    }

    internal class MJPlaylist : IMJPlaylistAutomation
    {
        public MJPlaylist(string path, string name)
        {
            Path = path;
            Name = name;
        }

        public string Name { get; private set; }
        public string Path { get; private set; }

        public IMJFilesAutomation GetFiles()
        {
            XElement playlist = LibraryFile.Load().Elements("Playlist")
                .FirstOrDefault(p => ((string)p.Attribute("path") ?? string.Empty) == Path && (string)p.Attribute("name") == Name);
            return new MJFiles(playlist == null ? new List<int>() : LibraryFile.Keys(playlist));
        }
    }

    internal class MJFields : IMJFieldsAutomation
    {
        private readonly List<string> _names;

        public MJFields(List<string> names)
        {
            _names = names;
        }

        public int GetNumberFields()
        {
            return _names.Count;
        }

        public IMJFieldAutomation GetField(int index)
        {
            return new MJField(_names[index]);
        }
    }

    internal class MJField : IMJFieldAutomation
    {
        private readonly string _name;

        public MJField(string name)
        {
            _name = name;
        }

        public string GetName(bool displayName)
        {
            return _name;
        }
    }
}
