using System;
using System.IO;
using System.Linq;
using global::PriviTia;
using PriviTia.COM;
using Xunit;

namespace prirenix.Tests.PriviTia
{
    public class FileRemoverTests
    {
        private readonly StandInLibrary _library = new StandInLibrary();

        public FileRemoverTests()
        {
            TestSupport.ResetLogging();
        }

        /// <summary>
        /// Registers the file in the library and then deletes it from disk, so the entry remains
        /// but points at nothing.
        /// </summary>
        private string MissingFile(string name)
        {
            string filename = _library.AddFile(name, "Media Type", "Video");
            File.Delete(filename);
            return filename;
        }

        [Fact]
        public void RemovesMissingFilesAndExistingOnlyWhenAsked()
        {
            string missing = MissingFile("gone.ts");
            string present = _library.AddFile("here.ts", "Media Type", "Video");
            _library.AddPlaylist("", "Clean", missing, present);

            var remover = new FileRemover { PlaylistPath = "Clean" };
            // With default options only the missing file's entry is removed: one file is
            // processed, one is skipped, and the removed entry reads back with an empty Filename.
            Assert.Equal(FileRemover.Statuses.Completed, remover.Run());
            Assert.Equal(1, remover.FilesProcessed);
            Assert.Equal(1, remover.FilesSkipped);
            Assert.Equal(present, MCCore.Instance.GetFile(present).Filename);
            Assert.Equal("", MCCore.Instance.GetFile(missing).Filename);

            // RemoveFilesThatExist also drops the present file's entry, but the file stays on disk
            // because DeleteFilesFromDisk is not set.
            var existing = new FileRemover { PlaylistPath = "Clean", RemoveFilesThatExist = true };
            Assert.Equal(FileRemover.Statuses.Completed, existing.Run());
            Assert.Equal("", MCCore.Instance.GetFile(present).Filename);
            Assert.True(File.Exists(present));
        }

        [Fact]
        public void DeletesFilesAndSidecarsFromDisk()
        {
            string present = _library.AddFile("movie.ts", "Media Type", "Video");
            string dir = _library.Folder.FullName;
            string[] sidecars = { "movie.jpg", "movie.nfo", "movie_ts_JRSidecar.xml", "movie_mpg_JRSidecar.xml", "movie.ts.properties" };
            // movie-other.txt is written next to the sidecars but left out of the array, so the
            // last assertion can show that only the sidecar names are deleted.
            foreach (string sidecar in sidecars.Concat(new[] { "movie-other.txt" }))
            {
                File.WriteAllText(Path.Combine(dir, sidecar), "x");
            }
            _library.AddPlaylist("", "Delete", present);

            var remover = new FileRemover { PlaylistPath = "Delete", DeleteFilesFromDisk = true, DeleteSidecars = true };
            Assert.Equal(FileRemover.Statuses.Completed, remover.Run());
            Assert.False(File.Exists(present));
            Assert.All(sidecars, s => Assert.False(File.Exists(Path.Combine(dir, s))));
            Assert.True(File.Exists(Path.Combine(dir, "movie-other.txt")));
        }

        [Fact]
        public void StopsAfterTwentyUnlessOverriddenAndRefusesNetworkLibraries()
        {
            // Twenty-one files is one more than the limit, so the limited run stops at 20 and
            // reports Unprocessed.
            string[] missing = Enumerable.Range(0, 21).Select(i => MissingFile("m" + i + ".ts")).ToArray();
            _library.AddPlaylist("", "Many", missing);

            var limited = new FileRemover { PlaylistPath = "Many" };
            Assert.Equal(FileRemover.Statuses.Unprocessed, limited.Run());
            Assert.Equal(20, limited.FilesProcessed);

            // Adds an "Again" playlist with keys 1 to 21 straight into the library XML; the
            // unlimited run still targets "Many" and is expected to leave no File elements.
            var library = _library.Load();
            library.Add(new System.Xml.Linq.XElement("Playlist", new System.Xml.Linq.XAttribute("path", ""), new System.Xml.Linq.XAttribute("name", "Again"),
                Enumerable.Range(1, 21).Select(k => new System.Xml.Linq.XElement("Item", new System.Xml.Linq.XAttribute("key", k)))));
            library.Save(_library.Path);

            var unlimited = new FileRemover { PlaylistPath = "Many", OverrideLimits = true };
            Assert.Equal(FileRemover.Statuses.Completed, unlimited.Run());
            Assert.Empty(_library.Load().Elements("File"));

            library = _library.Load();
            // Once the library's folder attribute is rewritten to this path, Run throws
            // InvalidOperationException.
            library.SetAttributeValue("folder", @"D:\Data\Connected Library\Server");
            library.Save(_library.Path);
            Assert.Throws<InvalidOperationException>(() => new FileRemover { PlaylistPath = "Many" }.Run());
        }
    }
}
