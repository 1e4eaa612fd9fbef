// Stand-in for Media Center's library: one XML file, named by the environment variable
// MC_STANDIN_LIBRARY, read at each call and written after each change, so separate runs, the
// launcher and a person share it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace MediaCenter
{
    internal static class LibraryFile
    {
        internal const string EnvironmentVariable = "MC_STANDIN_LIBRARY";

        internal static readonly string[] DefaultFields = { "Filename", "Name", "Artist", "Album", "Genre",
            "Comment", "Description", "Keywords", "Media Type", "File Type", "File Size", "Duration",
            "Date Imported", "Number Plays", "Last Played", "Rating", "Skip Count", "Last Skipped",
            "Stack Top", "Stack Files", "Stack View" };

        private static readonly object _lock = new object();

        internal static string Path
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(EnvironmentVariable);
                if (string.IsNullOrEmpty(path))
                {
                    throw new InvalidOperationException("Set " + EnvironmentVariable + " to the stand-in library's XML file.");
                }
                return System.IO.Path.GetFullPath(path);
            }
        }

        /// <summary>
        /// A missing file starts as an empty library with one stopped zone.
        /// </summary>
        internal static XElement Load()
        {
            lock (_lock)
            {
                if (File.Exists(Path))
                {
                    return XElement.Load(Path);
                }
                return new XElement("Library",
                    new XAttribute("name", "Main Library"),
                    new XAttribute("folder", System.IO.Path.GetDirectoryName(Path)),
                    new XAttribute("version", "30.0.12"),
                    new XAttribute("currentZone", 0),
                    new XElement("Zone", new XAttribute("name", "Player"), new XAttribute("state", MJPlaybackStates.PLAYSTATE_STOPPED), new XAttribute("position", 0)));
            }
        }

        internal static void Save(XElement library)
        {
            lock (_lock)
            {
                library.Save(Path);
            }
        }

        /// <summary>
        /// Loads, applies the change and saves; the change's result is returned.
        /// </summary>
        internal static T Change<T>(Func<XElement, T> change)
        {
            lock (_lock)
            {
                XElement library = Load();
                T result = change(library);
                Save(library);
                return result;
            }
        }

        internal static void Change(Action<XElement> change)
        {
            Change(library => { change(library); return true; });
        }

        internal static XElement FindFile(XElement library, int key)
        {
            return library.Elements("File").FirstOrDefault(f => (int)f.Attribute("key") == key);
        }

        internal static XElement FindFile(XElement library, string filename)
        {
            return library.Elements("File").FirstOrDefault(f => string.Equals(FieldValue(f, "Filename"), filename, StringComparison.OrdinalIgnoreCase));
        }

        internal static string FieldValue(XElement file, string field)
        {
            XElement element = file.Elements("Field").FirstOrDefault(f => (string)f.Attribute("name") == field);
            return element == null ? null : element.Value;
        }

        internal static void SetField(XElement file, string field, string value)
        {
            XElement element = file.Elements("Field").FirstOrDefault(f => (string)f.Attribute("name") == field);
            if (element == null)
            {
                file.Add(new XElement("Field", new XAttribute("name", field), value ?? string.Empty));
            }
            else
            {
                element.Value = value ?? string.Empty;
            }
        }

        internal static List<int> Keys(XElement list)
        {
            return list.Elements("Item").Select(i => (int)i.Attribute("key")).ToList();
        }

        internal static XElement Zone(XElement library, int index)
        {
            List<XElement> zones = library.Elements("Zone").ToList();
            if (index == -1)
            {
                index = (int?)library.Attribute("currentZone") ?? 0;
            }
            return index >= 0 && index < zones.Count ? zones[index] : null;
        }

        /// <summary>
        /// Adds a file found on disk, with the properties read from it.
        /// </summary>
        internal static XElement Import(XElement library, string filename)
        {
            var info = new FileInfo(filename);
            int key = library.Elements("File").Select(f => (int)f.Attribute("key")).DefaultIfEmpty(0).Max() + 1;
            var file = new XElement("File", new XAttribute("key", key));
            SetField(file, "Filename", info.FullName);
            SetField(file, "Name", System.IO.Path.GetFileNameWithoutExtension(info.Name));
            SetField(file, "Media Type", MediaType(info.Extension));
            SetField(file, "Date Imported", DateTimeOffset.Now.ToUnixTimeSeconds().ToString());
            ReadProperties(file, info);
            library.Add(file);
            return file;
        }

        internal static void ReadProperties(XElement file, FileInfo info)
        {
            SetField(file, "File Type", info.Extension.TrimStart('.').ToLowerInvariant());
            SetField(file, "File Size", info.Length.ToString());
        }

        private static string MediaType(string extension)
        {
            switch (extension.TrimStart('.').ToLowerInvariant())
            {
                case "ts": case "m2ts": case "mpg": case "mpeg": case "mkv": case "mp4": case "avi": case "wmv": case "mov": case "vob":
                    return "Video";
                case "mp3": case "mp2": case "wav": case "flac": case "ac3": case "aac": case "m4a": case "ogg": case "wma":
                    return "Audio";
                case "jpg": case "jpeg": case "png": case "gif": case "bmp":
                    return "Image";
                default:
                    return "Data";
            }
        }

        /// <summary>
        /// The commands that the window procedure and the launcher carry out: a backup beside the
        /// library file, a detached zone display; any other command is recorded in the library.
        /// </summary>
        internal static void RunCommand(int command, int parameter)
        {
            switch (command)
            {
                case 20011: // MCC_BACKUP_LIBRARY: a library not yet written is written first
                    lock (_lock)
                    {
                        Save(Load());
                        File.Copy(Path, Path + ".bak", true);
                    }
                    break;
                case 10037: // MCC_DETACH_DISPLAY: the zone index plus one is in the top byte
                    Change(library =>
                    {
                        XElement zone = Zone(library, ((parameter >> 24) & 0xFF) - 1);
                        if (zone != null)
                        {
                            zone.SetAttributeValue("detached", true);
                        }
                    });
                    break;
                // Any command besides these two is only stored as a Command element and has no
                // other effect here, unlike Media Center, which carries its commands out.
                default:
                    Change(library => library.Add(new XElement("Command", new XAttribute("id", command), new XAttribute("parameter", parameter))));
                    break;
            }
        }
    }
}
