/*
 * Removes the files of a named Media Center playlist from the library and, if asked, deletes them
 * and their sidecar files from disk. Run resolves the playlist and hands it to RemoveFiles, which
 * checks that the library is local, walks the files through RemoveFile and keeps the processed,
 * skipped and failed counts. RemoveFile drops library entries whose file is gone from disk.
 * Entries whose file still exists are skipped unless RemoveFilesThatExist is set, and go on to
 * DeleteFiles when DeleteFilesFromDisk is set. Once Status is Completed or Failed, later Run calls
 * return it without doing any work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using prirenix.Utilities;
using Logger = prirenix.Utilities.SimpleLogger;
using System.IO;
using System.Threading;
using MediaCenter;
using System.Security;
using System.Runtime.CompilerServices;

namespace PriviTia
{
    public class FileRemover
    {
        #region Enums
        /// <summary>
        /// For a single file, Unprocessed means skipped; for a whole run it means nothing completed
        /// or the removal cap stopped the run.
        /// </summary>
        public enum Statuses : int
        {
            Failed = -1,
            Unprocessed = 0,
            Completed = 1
        }
        #endregion

        #region Properties

        public Statuses Status { get; private set; }
        public string PlaylistPath { get; set; }
        private bool _deleteFilesFromDisk;

        public bool RemoveFilesThatExist { get; set; }
        /// <summary>
        /// Both flags move together: true also sets RemoveFilesThatExist and false clears it. To
        /// remove existing files from the library without deleting them from disk, set this
        /// property first and then set RemoveFilesThatExist to true.
        /// </summary>
        public bool DeleteFilesFromDisk 
        {
            get
            {
                return _deleteFilesFromDisk;
            }
            set
            {
                if (value) 
                {
                    RemoveFilesThatExist = true;
                    _deleteFilesFromDisk = true;
                }
                else
                {
                    RemoveFilesThatExist = false;
                    _deleteFilesFromDisk = false;
                }
            }
        }
        public bool OverrideLimits { get; set; }
        public bool DeleteSidecars { get; set; }

        /// <summary>
        /// Looked up through MCCore on every read, so FilesInList and RemoveFiles each fetch the
        /// playlist again instead of sharing one object.
        /// </summary>
        public MediaCenter.IMJPlaylistAutomation Playlist 
        {
            get
            {
                return PriviTia.COM.MCCore.GetPlaylist(this.PlaylistPath);
            }
        }

        public int FilesInList
        {
            get
            {
                return this.Playlist.GetFiles().GetNumberFiles();
            }
        }

        public int FilesProcessed { get; private set; }

        public int FilesSkipped { get; private set; }

        public int FilesFailed { get; private set; }

        /// <summary>
        /// The cap counts only completed removals; skipped and failed files do not use it up.
        /// </summary>
        public int MaxFilesToRemove
        {
            get { return 20; }
        }
        #endregion




        #region Methods and Functions
        public Statuses Run()
        {
            Status = RemoveFiles(Playlist);
            return this.Status;
        }
        
        private Statuses RemoveFiles(MediaCenter.IMJPlaylistAutomation playlist)
        {
            // A remover whose earlier run stopped at the cap is still Unprocessed and may run
            // again, but FilesProcessed keeps its count, so the loop stops at the first file
            // unless OverrideLimits is set.
            if (this.Status != Statuses.Unprocessed) { return this.Status; }

            // The network check runs before the playlist is validated, so a network library throws
            // even when the playlist is missing.
            if (PriviTia.COM.MCCore.IsNetworkLibrary()) 
            {
                throw new InvalidOperationException("ERROR: Media Center is using a Network Library.  This operation requires a local library.");
            }
            if (this.Playlist == null)
            { throw new ArgumentException("Playlist provided is invalid or does not exist in Media Center: " + this.PlaylistPath, "playlist"); }
            // An empty playlist counts as Completed, with every counter left at zero.
            if (this.FilesInList < 1) 
            {
                Logger.Instance.AddLogMessage("There are no files to process.");
                return Statuses.Completed;
            }

            // This stays Unprocessed unless a file fails; the check after the loop turns it into
            // Completed when anything was removed.
            Statuses status = Statuses.Unprocessed;
            List<MediaCenter.IMJFileAutomation> files = PriviTia.COM.MCCore.GetMCFileList(playlist.GetFiles());
            foreach (MediaCenter.IMJFileAutomation file in files)
            {
                // Checked before each file, so with the cap of 20 the 21st file is never touched,
                // and the run returns Unprocessed even if earlier files failed.
                if (this.FilesProcessed >= this.MaxFilesToRemove && !this.OverrideLimits) 
                {
                    Logger.Instance.AddLogMessage("Max Files to Remove reached: " + this.FilesProcessed + ".  Aborting remainder of queue.");
                    return Statuses.Unprocessed; 
                }

                Statuses result = this.RemoveFile(file);

                if (result == Statuses.Completed)
                {
                    this.FilesProcessed++;
                }
                else if (result == Statuses.Unprocessed)
                {
                    this.FilesSkipped++;
                }
                else
                {
                    this.FilesFailed++;
                    status = FileRemover.Statuses.Failed;
                }

                if (this.RemoveFilesThatExist || this.DeleteFilesFromDisk) 
                { 
                    Thread.Sleep(300); // file deletion can cause weirdness, so let it go before deleting on the filesystem or next file a little bit.
                }
            }

            // Example: 3 files with 2 completed and 1 skipped give Completed, 3 skipped files give
            // Unprocessed, and any failure gives Failed.
            if (status == Statuses.Unprocessed && this.FilesProcessed > 0) 
            {
                return Statuses.Completed; 
            }
            return status;
        }

        private Statuses RemoveFile(MediaCenter.IMJFileAutomation mcFile)
        {
            Logger.Instance.AddLogMessage("Removing file: " + mcFile.GetAvailableFilename());
            System.IO.FileInfo file;
            try
            {
                file = new System.IO.FileInfo(mcFile.GetAvailableFilename());
            }
            catch (Exception ex)
            {
                // These are the failures the FileInfo constructor can raise for a bad path; any
                // other exception propagates and ends the whole run.
                if (ex is System.UnauthorizedAccessException ||
                    ex is System.Security.SecurityException ||
                    ex is System.IO.PathTooLongException ||
                    ex is System.ArgumentNullException ||
                    ex is System.ArgumentException ||
                    ex is System.NotSupportedException)
                {
                    Logger.Instance.AddLogMessage("  File removal failed due to filesystem error: " + ex.Message);
                    return Statuses.Failed;
                }
                else
                { throw; }
            }
            // Refresh makes Exists reflect the disk at this moment rather than any earlier cached
            // state.
            file.Refresh();

            if (file.Exists)
            {
                Logger.Instance.AddLogMessage("  File exists on disk.  Remove Existing flag is: " + this.RemoveFilesThatExist.ToString());
                if (this.RemoveFilesThatExist)
                {
                    // The library entry goes first; if Media Center refuses, the file is left on
                    // disk and nothing is deleted.
                    System.Boolean wasDeleted = mcFile.SilentDeleteFile();
                    if (wasDeleted) 
                    {
                        Logger.Instance.AddLogMessage("  File removed.");
                    }
                    else
                    {
                        Logger.Instance.AddLogMessage("  MC failed to remove the file.");
                        return Statuses.Failed;
                    }

                    // The DeleteFilesFromDisk setter also sets RemoveFilesThatExist, so this
                    // branch is reached only after a successful library removal.
                    if (this.DeleteFilesFromDisk)
                    {
                        return DeleteFiles(file);
                    }
                    else
                    {
                        return Statuses.Completed;
                    }
                }
                else
                {
                    Logger.Instance.AddLogMessage("  File skipped.");
                    return Statuses.Unprocessed;
                }
            }
            else
            {
                // A file already missing from disk loses its library entry whatever the flags say.
                bool wasDeleted = mcFile.SilentDeleteFile();
                if (wasDeleted)
                {
                    Logger.Instance.AddLogMessage("  File removed.");
                    return Statuses.Completed;
                }
                else
                {
                    Logger.Instance.AddLogMessage("  MC failed to remove the file.");
                    return Statuses.Failed;
                }
            }
        }

        /// <summary>
        /// If DeleteSidecars is set, deletes the sidecars whose names match an expected name, then
        /// deletes the file itself, returning Failed at the first security or access error.
        /// </summary>
        private Statuses DeleteFiles(System.IO.FileInfo file)
        {
            if (file == null) { throw new ArgumentNullException("file"); }
            Logger.Instance.AddLogMessage("  Deleting file from disk (flag is: " + this.DeleteFilesFromDisk.ToString() +")");

            List<FileInfo> files = new List<FileInfo>();
            if (this.DeleteSidecars)
            {
                string fileNameWithoutExt = System.IO.Path.GetFileNameWithoutExtension(file.FullName);
                if (string.IsNullOrEmpty(fileNameWithoutExt)) { throw new ArgumentException("Invalid file provided (no filename): " + file.FullName, "file"); }
                // For a file named Show.mkv this covers Show.jpg, Show.nfo, Show.mkv.properties
                // and the Show_..._JRSidecar.xml names.
                List<string> validSidecarNames = new List<string>
                {
                    fileNameWithoutExt + ".jpg",
                    fileNameWithoutExt + ".nfo",
                    fileNameWithoutExt + "_" + FilesystemUtilities.FileExtensionWithoutDot(file.Extension) + "_JRSidecar.xml",
                    fileNameWithoutExt + "_ts_JRSidecar.xml",
                    fileNameWithoutExt + "_mpg_JRSidecar.xml",
                    file.Name + ".properties"
                };

                if (!String.IsNullOrEmpty(file.DirectoryName))
                {
                    DirectoryInfo info = new DirectoryInfo(file.DirectoryName);
                    // The wildcard only narrows the directory listing; List.Contains then keeps
                    // only names equal to an entry above, compared exactly, including case.
                    FileInfo[] tmpFiles = info.GetFiles(Path.GetFileNameWithoutExtension(file.FullName) + "*", SearchOption.TopDirectoryOnly);
                    files.AddRange(tmpFiles.Where(matchFile => validSidecarNames.Contains(matchFile.Name)));
                }
                else
                {
                    throw new ArgumentException("File directory cannot be null or empty. Source filename: " + file.FullName, "file");
                }
            }

            // Add this last so we delete sidecars first, if required, to avoid security issues.
            files.Add(file);

            // Deletion stops at the first security or access failure. Sidecars already deleted
            // stay gone and the main file stays in place; other exceptions propagate.
            foreach (FileInfo fileToDelete in files)
            {
                Logger.Instance.AddLogMessage("   * Deleting: " + fileToDelete.Name);
                try
                {
                    fileToDelete.Delete();
                    Logger.Instance.AddLogMessage("   File Deleted.");
                }
                catch (Exception ex)
                {
                    if (ex is SecurityException || ex is UnauthorizedAccessException)
                    {
                        Logger.Instance.AddLogMessage("   File Deletion failed: " + ex.Message);
                        return Statuses.Failed;
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            return Statuses.Completed;
        }

        #endregion

    }
}
