/*
 * Tests the MCCore helpers that edit library entries: copying metadata, replacing a file, changing
 * an extension and stacking. It also tests IngestFile processing for each mode and type, and
 * Ingester, which builds IngestFile lists from a single source or from playlists and runs them
 * directly or on a background worker. Each test sets up files and fields through StandInLibrary
 * and reads the results back through MCCore.Instance.GetFile. The constructor resets logging, sets
 * a connection timeout and clears the static CopyMetadataUserExceptFields, so one test's
 * exclusions do not carry into the next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using MediaCenter;
using global::PriviTia;
using PriviTia.COM;
using Xunit;

namespace prirenix.Tests.PriviTia
{
    public class IngestingTests
    {
        private readonly StandInLibrary _library = new StandInLibrary();

        public IngestingTests()
        {
            TestSupport.ResetLogging();
            MCCore.ConnectionTimeout = 5000;
            MCCore.CopyMetadataUserExceptFields = null;
        }

        /// <summary>
        /// Looks up an entry by filename. Tests pass paths such as "/nowhere.ts" to get a file that
        /// has no library entry.
        /// </summary>
        private IMJFileAutomation File(string filename)
        {
            return MCCore.Instance.GetFile(filename);
        }

        [Fact]
        public void CopyFileMetadataCopiesAllButExclusions()
        {
            // The source's Album is empty, and the destination is expected to keep its own "Kept"
            // album.
            string source = _library.AddFile("source.ts", "Media Type", "Video", "Artist", "Band", "Rating", "4", "File Type", "ts", "Album", "");
            string destination = _library.AddFile("destination.mkv", "Media Type", "Video", "Album", "Kept", "File Type", "mkv");
            string fresh = _library.AddFile("fresh.mkv");
            // Excluding Artist keeps it off the destination while Rating still copies across.
            MCCore.CopyMetadataUserExceptFields = new[] { "Artist" };

            IMJFileAutomation result = MCCore.CopyFileMetadata(File(source), destination);
            Assert.Equal("4", result.Get("Rating", false));
            Assert.Equal("Kept", result.Get("Album", false));
            // File Type is not taken from the source, so the destination keeps mkv.
            Assert.Equal("mkv", result.Get("File Type", false));
            Assert.True(string.IsNullOrEmpty(result.Get("Artist", false)));

            // With the exclusions cleared and true passed, the call returns an entry for fresh
            // with Rating copied.
            MCCore.CopyMetadataUserExceptFields = null;
            IMJFileAutomation imported = MCCore.CopyFileMetadata(File(source), fresh, true);
            Assert.Equal(fresh, imported.Filename);
            Assert.Equal("4", imported.Get("Rating", false));
            Assert.True(string.IsNullOrEmpty(imported.Get("Artist", false)));

            // These calls return null: a destination path that is not on disk, a source with no
            // library entry, and a file copied onto itself.
            Assert.Null(MCCore.CopyFileMetadata(File(source), Path.Combine(_library.Folder.FullName, "absent.mkv")));
            Assert.Null(MCCore.CopyFileMetadata(File("/nowhere.ts"), File(destination)));
            Assert.Null(MCCore.CopyFileMetadata(File(source), File(source)));
        }

        [Fact]
        public void ExceptionFieldsAreWrittenThenReadBack()
        {
            // SaveFile is deleted first so that constructing an Ingester has to write it again,
            // with the two default fields asserted next.
            var saveFile = IngesterExceptionFields.SaveFile;
            if (saveFile.Exists)
            {
                saveFile.Delete();
            }
            new Ingester();
            Assert.True(System.IO.File.Exists(saveFile.FullName));
            Assert.Equal(new[] { "Last Played (Editable)", "NeverCopyThisField" }, MCCore.CopyMetadataUserExceptFields);

            // The file is read and written as UTF-16. Swapping one <string> entry and constructing
            // again shows that the list is read back from disk.
            string text = System.IO.File.ReadAllText(saveFile.FullName, System.Text.Encoding.Unicode);
            System.IO.File.WriteAllText(saveFile.FullName, text.Replace("<string>NeverCopyThisField</string>", "<string>Artist</string>"), System.Text.Encoding.Unicode);
            new Ingester();
            Assert.Contains("Artist", MCCore.CopyMetadataUserExceptFields);

            // An unknown element after UserExceptionFields makes Factory throw an
            // InvalidOperationException or a subclass of it. The file is then deleted so later
            // tests write it anew.
            System.IO.File.WriteAllText(saveFile.FullName, text.Replace("</UserExceptionFields>", "</UserExceptionFields><Extra>1</Extra>"), System.Text.Encoding.Unicode);
            Assert.ThrowsAny<InvalidOperationException>(() => IngesterExceptionFields.Factory());
            saveFile.Delete();
        }

        [Fact]
        public void ReplaceFileMovesTheEntryOntoTheNewFile()
        {
            string old = _library.AddFile("show.ts", "Media Type", "Video", "Name", "Show", "Rating", "5");
            string clean = _library.AddFile("show.mkv", "Media Type", "Video", "Name", "Clean copy");
            int oldKey = _library.KeyOf(old);

            // The old entry keeps its key and fields but now points at the clean file. The clean
            // copy's own entry is gone, leaving one File element, its Name "Clean copy" is lost,
            // and passing true deletes the old file from disk.
            IMJFileAutomation result = MCCore.ReplaceFile(File(old), clean, true);
            Assert.Equal(oldKey, result.GetKey());
            Assert.Equal(clean, result.Filename);
            Assert.Equal("Show", result.Get("Name", false));
            Assert.Equal("5", result.Get("Rating", false));
            Assert.Single(_library.Load().Elements("File"));
            Assert.False(System.IO.File.Exists(old));
            // Replacing with the filename the entry already holds returns the same object.
            Assert.Same(result, MCCore.ReplaceFile(result, clean, false));

            string audio = _library.AddFile("show.mp3");
            // Replacing a video entry with an mp3 throws ArgumentException unless the fourth
            // argument is true.
            Assert.Throws<ArgumentException>(() => MCCore.ReplaceFile(result, audio));
            Assert.Equal(audio, MCCore.ReplaceFile(result, audio, false, true).Filename);
            // The old file is now gone from both disk and library, so the filename overload throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => MCCore.ReplaceFile(old, clean));
        }

        [Fact]
        public void ReplaceFileExtensionUsesTheSiblingFile()
        {
            string old = _library.AddFile("movie.ts", "Media Type", "Video");
            string sibling = _library.AddFile("movie.mkv");
            // An extension containing a space is rejected. A valid one moves the entry to the
            // existing sibling movie.mkv, and with false the .ts file stays on disk.
            Assert.Throws<ArgumentException>(() => MCCore.ReplaceFileExtension(File(old), "m kv", false));
            IMJFileAutomation result = MCCore.ReplaceFileExtension(File(old), "mkv", false);
            Assert.Equal(sibling, result.Filename);
            Assert.True(System.IO.File.Exists(old));
        }

        [Fact]
        public void AddFileToStackAsMemberAndAsTop()
        {
            string top = _library.AddFile("top.ts", "Media Type", "Video");
            string member = _library.AddFile("member.mkv");
            string newTop = _library.AddFile("newtop.mp4");
            int topKey = _library.KeyOf(top);

            // Adding as a member makes top its own Stack Top and lists the member's key in its
            // Stack Files. The member then points back to top.
            IMJFileAutomation added = MCCore.AddFileToStack(File(top), member);
            Assert.Equal(topKey.ToString(), File(top).Get("Stack Top", false));
            Assert.Equal(added.GetKey().ToString(), File(top).Get("Stack Files", false));
            Assert.Equal(topKey.ToString(), added.Get("Stack Top", false));
            Assert.Equal(top, MCCore.GetStackTop(added).Filename);

            // With true the new file becomes the top. The old top takes the new key as its Stack
            // Top, its Stack Files is cleared, and the member resolves to the new top.
            IMJFileAutomation newTopFile = MCCore.AddFileToStack(added, newTop, true);
            string newKey = newTopFile.GetKey().ToString();
            Assert.Equal(newKey, newTopFile.Get("Stack Top", false));
            // The two keys in Stack Files may come in either order, so the assertion sorts the
            // member's key first.
            Assert.Equal(new[] { added.GetKey().ToString(), topKey.ToString() }, newTopFile.Get("Stack Files", false).Split('|').OrderByDescending(k => k == added.GetKey().ToString()).ToArray());
            Assert.Equal(newKey, File(top).Get("Stack Top", false));
            Assert.True(string.IsNullOrEmpty(File(top).Get("Stack Files", false)));
            Assert.Equal(newTop, MCCore.GetStackTop(File(member)).Filename);

            // Null is expected when a file is stacked onto itself, and when stacking under member
            // after its Stack Top is overwritten with 99. GetStackTop returns null for an entry
            // not in the library and throws on null.
            Assert.Null(MCCore.AddFileToStack(File(top), File(top)));
            File(member).Set("Stack Top", "99");
            Assert.Null(MCCore.AddFileToStack(File(member), File(top)));
            Assert.Null(MCCore.GetStackTop(MCCore.Instance.GetFile("/nowhere")));
            Assert.Throws<ArgumentNullException>(() => MCCore.GetStackTop(null));
        }

        private IngestFile Item(IngestFile.IngestModes mode, IngestFile.IngestTypes type, string old, string newFilename = null)
        {
            // NewFilename is set only when one is given, because ChangeExtension and UsingMCFields
            // items work it out themselves.
            var item = new IngestFile(mode, type) { OldFile = File(old) };
            if (newFilename != null)
            {
                item.NewFilename = newFilename;
            }
            return item;
        }

        [Fact]
        public void IngestFileProcessesStandardModes()
        {
            string old = _library.AddFile("a.ts", "Media Type", "Video", "Rating", "3");
            string clone = _library.AddFile("a-clone.ts");
            // Clone copies metadata, so the clone gets Rating 3.
            Assert.Equal(IngestFile.Statuses.Completed, Item(IngestFile.IngestModes.Standard, IngestFile.IngestTypes.Clone, old, clone).Process());
            Assert.Equal("3", File(clone).Get("Rating", false));

            string stacked = _library.AddFile("a-stack.ts");
            // A plain Stack leaves the new file's Rating empty, while setting StackCloneSource
            // copies it.
            Assert.Equal(IngestFile.Statuses.Completed, Item(IngestFile.IngestModes.Standard, IngestFile.IngestTypes.Stack, old, stacked).Process());
            Assert.True(string.IsNullOrEmpty(File(stacked).Get("Rating", false)));
            string stackedClone = _library.AddFile("a-stack2.ts");
            var cloneSource = Item(IngestFile.IngestModes.Standard, IngestFile.IngestTypes.Stack, old, stackedClone);
            cloneSource.StackCloneSource = true;
            Assert.Equal(IngestFile.Statuses.Completed, cloneSource.Process());
            Assert.Equal("3", File(stackedClone).Get("Rating", false));

            string replacement = _library.AddFile("a.mkv");
            // Replace moves the entry onto a.mkv, and ResultFile holds the updated entry.
            var replace = Item(IngestFile.IngestModes.Standard, IngestFile.IngestTypes.Replace, old, replacement);
            Assert.Equal(IngestFile.Statuses.Completed, replace.Process());
            Assert.Equal(replacement, replace.ResultFile.Filename);

            string audio = _library.AddFile("b.mp3");
            // A video-to-audio Replace throws by default. The same item with SuppressErrors
            // returns Failed instead.
            Assert.Throws<ArgumentException>(() => Item(IngestFile.IngestModes.Standard, IngestFile.IngestTypes.Replace, replacement, audio).Process());
            var suppressed = Item(IngestFile.IngestModes.Standard, IngestFile.IngestTypes.Replace, replacement, audio);
            suppressed.SuppressErrors = true;
            Assert.Equal(IngestFile.Statuses.Failed, suppressed.Process());

            // An old file with no library entry returns Failed without throwing.
            Assert.Equal(IngestFile.Statuses.Failed, Item(IngestFile.IngestModes.Standard, IngestFile.IngestTypes.Clone, "/nowhere.ts").Process());
        }

        [Fact]
        public void IngestFileProcessesChangeExtensionStackSwapAndFieldModes()
        {
            string old = _library.AddFile("c.ts", "Media Type", "Video");
            string sibling = _library.AddFile("c.mkv");
            var change = Item(IngestFile.IngestModes.ChangeExtension, IngestFile.IngestTypes.Replace, old);
            // Setting NewExtension fills NewFilename from the sibling file. When no sibling with
            // that extension exists, the setter throws ArgumentException.
            change.NewExtension = "mkv";
            Assert.Equal(sibling, change.NewFilename);
            Assert.Equal(IngestFile.Statuses.Completed, change.Process());
            var noSibling = Item(IngestFile.IngestModes.ChangeExtension, IngestFile.IngestTypes.Replace, sibling);
            Assert.Throws<ArgumentException>(() => noSibling.NewExtension = "avi");

            string member = _library.AddFile("d.ts", "Media Type", "Video");
            string top = _library.AddFile("d.mkv");
            MCCore.AddFileToStack(File(member), top, true);
            // StackSwap forces IngestType to Replace. Processing a file that is already its
            // stack's top fails, while processing the member completes and leaves top's entry at
            // its own filename.
            var swapOwnTop = Item(IngestFile.IngestModes.StackSwap, IngestFile.IngestTypes.Clone, top);
            Assert.Equal(IngestFile.IngestTypes.Replace, swapOwnTop.IngestType);
            Assert.Equal(IngestFile.Statuses.Failed, swapOwnTop.Process());
            var swap = Item(IngestFile.IngestModes.StackSwap, IngestFile.IngestTypes.Replace, member);
            Assert.Equal(IngestFile.Statuses.Completed, swap.Process());
            Assert.Equal(top, File(top).Filename);

            // UsingMCFields reads mode, type and new filename from the PriviTia- fields on the old
            // file, so this item runs as a Standard Clone and copies Rating 2. Once the mode field
            // itself says UsingMCFields, processing fails.
            string fieldsOld = _library.AddFile("e.ts", "Media Type", "Video", "Rating", "2", "PriviTia-IngestMode", "Standard", "PriviTia-IngestType", "Clone");
            string fieldsNew = _library.AddFile("e-new.ts");
            File(fieldsOld).Set("PriviTia-NewFilename", fieldsNew);
            var fromFields = Item(IngestFile.IngestModes.UsingMCFields, IngestFile.IngestTypes.Replace, fieldsOld);
            Assert.Equal(IngestFile.Statuses.Completed, fromFields.Process());
            Assert.Equal("2", File(fieldsNew).Get("Rating", false));
            File(fieldsOld).Set("PriviTia-IngestMode", "UsingMCFields");
            Assert.Equal(IngestFile.Statuses.Failed, Item(IngestFile.IngestModes.UsingMCFields, IngestFile.IngestTypes.Clone, fieldsOld).Process());
        }

        [Fact]
        public void IngestFilesReportsTheWholeList()
        {
            string old = _library.AddFile("f.ts", "Media Type", "Video");
            string clone = _library.AddFile("f-clone.ts");
            // An empty list reports Unprocessed and a single good item reports Completed. A list
            // holding a failing item, run with true, reports Failed.
            Assert.Equal(IngestFile.Statuses.Unprocessed, MCCore.IngestFiles(new List<IngestFile>()));
            Assert.Equal(IngestFile.Statuses.Completed, MCCore.IngestFiles(new List<IngestFile> { Item(IngestFile.IngestModes.Standard, IngestFile.IngestTypes.Clone, old, clone) }));
            var list = new List<IngestFile>
            {
                Item(IngestFile.IngestModes.Standard, IngestFile.IngestTypes.Clone, old, clone),
                Item(IngestFile.IngestModes.Standard, IngestFile.IngestTypes.Clone, "/nowhere.ts")
            };
            Assert.Equal(IngestFile.Statuses.Failed, MCCore.IngestFiles(list, true));
        }

        [Fact]
        public void IngesterRunsSingleSourcesAndPlaylists()
        {
            string old = _library.AddFile("g.ts", "Media Type", "Video", "Rating", "1");
            string clone = _library.AddFile("g-clone.ts");
            var single = new Ingester { Mode = IngestFile.IngestModes.Standard, IngestType = IngestFile.IngestTypes.Clone, SourceType = Ingester.SourceTypes.Single, SourceString = old, NewString = clone };
            // Running the same single ingest a second time also completes.
            Assert.Equal(Ingester.Statuses.Completed, single.Ingest());
            Assert.Equal("1", File(clone).Get("Rating", false));
            Assert.Equal(Ingester.Statuses.Completed, single.Ingest());

            string h1 = _library.AddFile("h1.ts", "Media Type", "Video", "Rating", "5");
            string h2 = _library.AddFile("h2.ts", "Media Type", "Video", "Rating", "4");
            string n1 = _library.AddFile("n1.ts", "Media Type", "Video");
            string n2 = _library.AddFile("n2.ts", "Media Type", "Video");
            _library.AddPlaylist("", "Sources", h1, h2);
            _library.AddPlaylist("", "News", n1, n2);
            _library.AddPlaylist("", "Short", n1);
            // Playlists are paired by position, so h1 feeds n1 and h2 feeds n2. BackupFirst leaves
            // a copy of the library file with .bak appended.
            var paired = new Ingester { Mode = IngestFile.IngestModes.Standard, IngestType = IngestFile.IngestTypes.Clone, SourceType = Ingester.SourceTypes.Playlist, SourceString = "Sources", NewString = "News", BackupFirst = true };
            Assert.Equal(2, paired.Sources.Count);
            Assert.Equal(Ingester.Statuses.Completed, paired.Ingest());
            Assert.True(System.IO.File.Exists(_library.Path + ".bak"));
            Assert.Equal("5", File(n1).Get("Rating", false));
            Assert.Equal("4", File(n2).Get("Rating", false));
            // Playlists of different lengths make the property setters throw ArgumentException.
            Assert.Throws<ArgumentException>(() => new Ingester { Mode = IngestFile.IngestModes.Standard, SourceType = Ingester.SourceTypes.Playlist, SourceString = "Sources", NewString = "Short" });
            // A ChangeExtension ingester with no SourceString has no Sources.
            Assert.Empty(new Ingester { Mode = IngestFile.IngestModes.ChangeExtension, SourceType = Ingester.SourceTypes.Playlist, NewString = "News" }.Sources);

            // The .mkv siblings must exist before the change-extension run, which moves each
            // source's entry onto its .mkv file.
            _library.AddFile("h1.mkv");
            _library.AddFile("h2.mkv");
            var change = new Ingester { Mode = IngestFile.IngestModes.ChangeExtension, IngestType = IngestFile.IngestTypes.Replace, SourceType = Ingester.SourceTypes.Playlist, SourceString = "Sources", NewExtension = "mkv" };
            Assert.Equal(Ingester.Statuses.Completed, change.Ingest());
            Assert.EndsWith("h1.mkv", File(Path.ChangeExtension(h1, ".mkv")).Filename);
        }

        [Fact]
        public void IngestAsyncReportsProgressAndCanBeCancelled()
        {
            var sources = new List<string>();
            for (int i = 0; i < 4; i++)
            {
                sources.Add(_library.AddFile("i" + i + ".ts", "Media Type", "Video"));
                _library.AddFile("i" + i + "-clone.ts");
            }
            _library.AddPlaylist("", "Async", sources.ToArray());
            // A single source gives one progress report, with the value 1.
            var ingester = new Ingester { Mode = IngestFile.IngestModes.Standard, IngestType = IngestFile.IngestTypes.Clone, SourceType = Ingester.SourceTypes.Single, SourceString = sources[0], NewString = Path.Combine(_library.Folder.FullName, "i0-clone.ts") };
            var progress = new List<int>();
            var done = new ManualResetEventSlim();
            ingester.ProgressChanged += (sender, e) => progress.Add(e.ProgressPercentage);
            ingester.RunWorkerCompleted += (sender, e) => done.Set();
            ingester.IngestAsync();
            Assert.True(done.Wait(30000));
            Assert.Equal(Ingester.Statuses.Completed, ingester.Status);
            Assert.Equal(new[] { 1 }, progress);

            // No .avi sibling exists, so the background run ends with an ArgumentException in
            // RunWorkerCompleted's Error and the status Failed.
            var noNewFile = new Ingester { Mode = IngestFile.IngestModes.ChangeExtension, IngestType = IngestFile.IngestTypes.Replace, SourceType = Ingester.SourceTypes.Single, SourceString = sources[1], NewExtension = "avi" };
            Exception error = null;
            var failed = new ManualResetEventSlim();
            noNewFile.RunWorkerCompleted += (sender, e) => { error = e.Error; failed.Set(); };
            noNewFile.IngestAsync();
            Assert.True(failed.Wait(30000));
            Assert.IsType<ArgumentException>(error);
            Assert.Equal(Ingester.Statuses.Failed, noNewFile.Status);

            var replacing = new Ingester { Mode = IngestFile.IngestModes.ChangeExtension, IngestType = IngestFile.IngestTypes.Replace, SourceType = Ingester.SourceTypes.Playlist, SourceString = "Async" };
            foreach (string source in sources)
            {
                _library.AddFile(Path.GetFileNameWithoutExtension(source) + ".mkv");
            }
            replacing.NewExtension = "mkv";
            var cancelled = new ManualResetEventSlim();
            replacing.RunWorkerCompleted += (sender, e) => cancelled.Set();
            replacing.IngestAsync();
            // Cancelling straight after starting still raises RunWorkerCompleted, and the status
            // ends as Failed.
            replacing.CancelIngestAsync();
            Assert.True(cancelled.Wait(30000));
            Assert.Equal(Ingester.Statuses.Failed, replacing.Status);
        }
    }
}
