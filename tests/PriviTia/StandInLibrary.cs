/*
 * Builds the XML library file and media files that the PriviTia tests run against, in a new
 * temporary folder per instance, and names that file in the MC_STANDIN_LIBRARY environment
 * variable. Every change goes through the in-memory _library element and is saved to disk at once,
 * while the read helpers load the file afresh, so they also see changes made by code under test.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace prirenix.Tests.PriviTia
{
    /// <summary>
    /// Prepares the Media Center stand-in's library file (MC_STANDIN_LIBRARY) and real media files
    /// in a temporary folder of the test's own.
    /// </summary>
    internal class StandInLibrary
    {
        public readonly DirectoryInfo Folder = TestSupport.NewTempDirectory();
        public readonly string Path;
        private readonly XElement _library;

        public StandInLibrary()
        {
            Path = System.IO.Path.Combine(Folder.FullName, "library.xml");
            // The variable is process-wide, so the most recently built StandInLibrary decides
            // which file is named.
            Environment.SetEnvironmentVariable("MC_STANDIN_LIBRARY", Path);
            // Two zones give indices 0 and 1; currentZone 1 names the second, Kitchen.
            _library = new XElement("Library", new XAttribute("name", "Main Library"), new XAttribute("folder", Folder.FullName),
                new XAttribute("version", "30.0.12"), new XAttribute("currentZone", 1),
                Zone("Player"), Zone("Kitchen"));
            Save();
        }

        private static XElement Zone(string name)
        {
            return new XElement("Zone", new XAttribute("name", name), new XAttribute("state", "PLAYSTATE_STOPPED"), new XAttribute("position", 0));
        }

        /// <summary>
        /// Load returns a separate element from disk; _library is never refreshed from the file, so
        /// the next Save overwrites changes written by other code.
        /// </summary>
        public XElement Load()
        {
            return XElement.Load(Path);
        }

        public void Save()
        {
            _library.Save(Path);
        }

        /// <summary>
        /// A file on disk, with its entry in the library when fields are given.
        /// </summary>
        public string AddFile(string name, params string[] fields)
        {
            string filename = System.IO.Path.Combine(Folder.FullName, name);
            File.WriteAllBytes(filename, new byte[] { 0, 0, 1, 0xBA });
            if (fields.Length > 0)
            {
                // Keys are counted from the in-memory entries, so the first file with fields gets
                // 1 and the next 2.
                int key = _library.Elements("File").Count() + 1;
                var file = new XElement("File", new XAttribute("key", key), Field("Filename", filename));
                // fields must hold name, value pairs; the Filename field always comes first.
                for (int i = 0; i < fields.Length; i += 2)
                {
                    file.Add(Field(fields[i], fields[i + 1]));
                }
                _library.Add(file);
                Save();
            }
            return filename;
        }

        private static XElement Field(string name, string value)
        {
            return new XElement("Field", new XAttribute("name", name), value);
        }

        public void AddPlaylist(string path, string name, params string[] filenames)
        {
            var playlist = new XElement("Playlist", new XAttribute("path", path), new XAttribute("name", name));
            foreach (string filename in filenames)
            {
                playlist.Add(new XElement("Item", new XAttribute("key", KeyOf(filename))));
            }
            _library.Add(playlist);
            Save();
        }

        public void SetZone(int index, string state)
        {
            _library.Elements("Zone").ElementAt(index).SetAttributeValue("state", state);
            Save();
        }

        public int KeyOf(string filename)
        {
            // Single throws when the filename has no entry or more than one, so files added
            // without fields cannot be put in a playlist.
            return Load().Elements("File").Where(f => f.Elements("Field").Any(x => (string)x.Attribute("name") == "Filename" && x.Value == filename))
                .Select(f => (int)f.Attribute("key")).Single();
        }

        public int[] ZoneKeys(int index)
        {
            return Load().Elements("Zone").ElementAt(index).Elements("Item").Select(i => (int)i.Attribute("key")).ToArray();
        }

        public string ZoneAttribute(int index, string name)
        {
            // Casting a missing attribute to string gives null.
            return (string)Load().Elements("Zone").ElementAt(index).Attribute(name);
        }
    }
}
