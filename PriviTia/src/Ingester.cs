/*
 * Configures and runs a batch that hands each source file to IngestFile.Process, either
 * synchronously through Ingest or on a BackgroundWorker through IngestAsync. Settings properties
 * raise PropertyChanged through SetProperty, and several of them rebuild Sources. With a playlist
 * source, Sources is filled from the source playlist and, in Standard mode, paired by index with a
 * new playlist. With a single source, Sources holds one item that SourceString and NewString edit
 * directly. Status moves from Unprocessed to Processing and ends Completed or Failed; after it
 * leaves Unprocessed the instance does not run again. A static lock makes Ingest and the worker
 * body run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriviTia.COM;
using MediaCenter;
using prirenix.Utilities;
using Logger = prirenix.Utilities.SimpleLogger;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PriviTia
{
    public partial class Ingester : IIngester, IIngesterSettings, INotifyPropertyChanged
    {
        #region Enums
        /// <summary>
        /// Single means SourceString is one filename; Playlist means it names a Media Center
        /// playlist whose files become Sources.
        /// </summary>
        public enum SourceTypes : int
        {
            Single = 0,
            Playlist = 1
        }

        public enum Statuses : int
        {
            Unprocessed = 0,
            Processing = 1,
            Completed = 2,
            Failed = 3
        }
        #endregion

        #region Properties

        #region IIngester
        //sourceString can be playlist name or filename
        public bool BackupFirst { get { return _backupFirst; } set { SetProperty(ref _backupFirst, value); } }
        private bool _backupFirst = false;

        /// <summary>
        /// Choosing StackSwap also forces IngestType to Replace, and that setter refills Sources
        /// again. FillSourceList runs even when the value is unchanged, because it sits outside
        /// SetProperty's equality check.
        /// </summary>
        public IngestFile.IngestModes Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                SetProperty(ref _mode, value);
                if (_mode == IngestFile.IngestModes.StackSwap) { this.IngestType = IngestFile.IngestTypes.Replace; }
                FillSourceList();
            }
        }
        private IngestFile.IngestModes _mode;

        public IngestFile.IngestTypes IngestType
        {
            get
            {
                return _ingestType;
            }
            set
            {
                SetProperty(ref _ingestType, value);
                FillSourceList();
            }
        }
        private IngestFile.IngestTypes _ingestType;


        public bool StackClone { get { return _stackClone; } set { SetProperty(ref _stackClone, value); } }
        private bool _stackClone;

        public bool CloneOnlyStats { get { return _cloneOnlyStats; } set { SetProperty(ref _cloneOnlyStats, value); } }
        private bool _cloneOnlyStats;

        /// <summary>
        /// MCCore received a copy of this list through ToArray in the constructor, so later edits
        /// to the list do not reach MCCore.
        /// </summary>
        public IngesterExceptionFields UserExceptionFields { get { return _userExceptionFields; } }
        private IngesterExceptionFields _userExceptionFields;
        
        public bool AddAsStackTop
        {
            get { return _addAsStackTop; }
            set { SetProperty(ref _addAsStackTop, value); }
        }
        private bool _addAsStackTop;

        public bool DeleteSource { get { return _deleteSource; } set { SetProperty(ref _deleteSource, value); } }
        private bool _deleteSource;

        public bool OverrideTypeMatching { get { return _overrideTypeMatching; } set { SetProperty(ref _overrideTypeMatching, value); } }
        private bool _overrideTypeMatching;
        #endregion

        #region IIngesterSettings
        public SourceTypes SourceType
        {
            get
            {
                return _sourceType;
            }
            set
            {
                // Every assignment, even of the current value, throws away the existing Sources
                // along with their IngestFile results.
                switch (value)
                {
                    case SourceTypes.Single:
                        SetProperty(ref _sourceType, value);
                        Sources = new List<SourceItem>();
                        Sources.Add(new SourceItem());
                        break;
                    case SourceTypes.Playlist:
                        SetProperty(ref _sourceType, value);
                        // A SourceString entered in Single mode is now read as a playlist name; if
                        // no playlist is found, FillSourceList leaves Sources empty.
                        if (!String.IsNullOrEmpty(this.SourceString)) 
                        {
                            this.sourceIMJPlaylist = MCCore.GetPlaylist(this.SourceString);
                        }
                        Sources = new List<SourceItem>();
                        this.FillSourceList();
                        break;
                    default:
                        throw new NotImplementedException("Source Type: " + value + " is not implemented.");
                }
            }
        }
        private SourceTypes _sourceType;

        public string SourceString
        {
            get
            {
                return _sourceString;
            }
            set
            {
                SetProperty(ref _sourceString, value);
                // In Playlist mode the value is a playlist name resolved through MCCore. In Single
                // mode it is the filename of the first item, which the Single branches of the
                // SourceType setter and the Sources getter create.
                if (this.SourceType == SourceTypes.Playlist)
                {
                    this.sourceIMJPlaylist = PriviTia.COM.MCCore.GetPlaylist(value);
                    this.FillSourceList();
                }
                else
                {
                    this.sourceIMJPlaylist = null;
                    Sources[0].SourceFilename = value;
                }                
            }
        }
        private string _sourceString;

        public string NewString
        {
            get
            {
                return _newString;
            }
            set
            {
                SetProperty(ref _newString, value);
                // Only Standard uses a new file or playlist. In every other mode,
                // NewFilename on the first item is cleared.
                if (this.SourceType == SourceTypes.Playlist && this.Mode == IngestFile.IngestModes.Standard)
                {
                    this.newIMJPlaylist = PriviTia.COM.MCCore.GetPlaylist(value);
                    this.FillSourceList();
                }
                else if (this.SourceType == SourceTypes.Single && (this.Mode == IngestFile.IngestModes.Standard))
                {
                    this.newIMJPlaylist = null;
                    Sources[0].NewFilename = value;
                }
                else
                {
                    this.newIMJPlaylist = null;
                    // The count check matters in Playlist mode, where Sources can be empty after a
                    // fill that found nothing.
                    if (this.Sources.Count > 0)
                        Sources[0].NewFilename = null;
                }
            }
        }
        private string _newString;

        public string NewExtension
        {
            get
            {
                return _newExtension;
            }
            set
            {
                // An invalid extension throws before anything is stored, so the previous value
                // remains.
                if (!prirenix.Utilities.StringUtilities.IsValidFileExtension(value))
                {
                    throw new ArgumentException("The New Extension Value provided is not valid: " + value);
                }
                SetProperty(ref _newExtension, value);
                if (this.Mode == IngestFile.IngestModes.ChangeExtension && this.SourceType == SourceTypes.Playlist)
                {
                    this.FillSourceList();
                }
            }
        }
        private string _newExtension;
        #endregion

        /// <summary>
        /// The private setter bypasses SetProperty, so Status changes raise no PropertyChanged;
        /// async callers learn the outcome from RunWorkerCompleted.
        /// </summary>
        public Statuses Status
        {
            get
            {
                return _status;
            }
            private set
            {
                _status = value;
            }
        }
        private Statuses _status;

        private MediaCenter.IMJPlaylistAutomation sourceIMJPlaylist;
        private MediaCenter.IMJPlaylistAutomation newIMJPlaylist;
        /// <summary>
        /// Created afresh by each IngestAsync call and null until then.
        /// </summary>
        private BackgroundWorker backgroundWorker;

        public List<SourceItem> Sources
        {
            get
            {
                // Built lazily from SourceType on first read.
                if (this._sources == null)
                {
                    switch (this.SourceType)
                    {
                        case SourceTypes.Single:
                            Sources = new List<SourceItem>();
                            Sources.Add(new SourceItem());
                            break;
                        case SourceTypes.Playlist:
                            // The new list is assigned before FillSourceList runs, because that
                            // method reads Sources; otherwise the getter would find _sources still
                            // null and enter this branch again.
                            Sources = new List<SourceItem>();
                            FillSourceList();
                            break;
                        default:
                            throw new System.NotImplementedException("Source Type: " + this.SourceType + " is not implemented.");
                    }
                }
                return _sources;
            }
            private set
            {
                // Notifies only when the list reference changes; Clear and Add inside
                // FillSourceList raise no PropertyChanged.
                SetProperty(ref  _sources, value);
            }
        }
        private List<SourceItem> _sources;

        #endregion

        #region Constructors
        public Ingester()
        {
            _status = Statuses.Unprocessed;
            _userExceptionFields = IngesterExceptionFields.Factory();
            // MCCore holds this as shared state, so every new Ingester overwrites it with the list
            // read from disk at that moment.
            COM.MCCore.CopyMetadataUserExceptFields = _userExceptionFields.UserExceptionFields.ToArray();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Static, so Ingest and the background work of every Ingester instance run one at a time.
        /// </summary>
        private static readonly object _locker = new object();

        /// <summary>
        /// Returns false and leaves Sources as it was unless the source is a non-empty playlist
        /// and, for Standard, a non-empty new playlist exists. Standard pairs files
        /// by index, so the counts must match: source 10 with new 9 throws.
        /// </summary>
        private bool FillSourceList()
        {
            if (this.SourceType == SourceTypes.Playlist && this.sourceIMJPlaylist != null)
            {
                int sourceCount = this.sourceIMJPlaylist.GetFiles().GetNumberFiles();
                if (sourceCount <= 0) { return false; }

                if (this.Mode == IngestFile.IngestModes.Standard) 
                {
                    if (this.newIMJPlaylist == null) { return false; }
                    int newCount = this.newIMJPlaylist.GetFiles().GetNumberFiles();
                    if (newCount <= 0) { return false; }
                    if (sourceCount != newCount) 
                    { 
                        throw new ArgumentException("ERROR: Playlist Count Mismatch.  Source Playlist Count: " + sourceCount + ", New Playlist Count: " + newCount + ".  Playlists must correspond exactly for proper operation.");
                    }
                }

                // Clearing discards the earlier SourceItems together with any IngestFile results
                // attached to them.
                this.Sources.Clear();
                for (int i = 0; i < sourceCount; i++)
                {
                    SourceItem s = new SourceItem();
                    // Index i of the source playlist pairs with index i of the new playlist below,
                    // so reordering either playlist changes which files are matched.
                    s.SourceFilename = this.sourceIMJPlaylist.GetFiles().GetFile(i).Filename;
                    if (this.Mode == IngestFile.IngestModes.Standard) 
                    {
                        s.NewFilename = this.newIMJPlaylist.GetFiles().GetFile(i).Filename;
                    }
                    Sources.Add(s);

                    Logger.Instance.AddLogMessage("Source Added: " + s.SourceFilename);
                    if (this.Mode == IngestFile.IngestModes.Standard)
                    {
                        Logger.Instance.AddLogMessage("  New Filename: " + s.NewFilename);
                    }
                }

                return true;
            }
            return false;
        }

        #region Ingest
        public Statuses Ingest()
        {
            lock (_locker)
            {
                // A second call after a run, or while a worker is Processing, returns the current
                // status without doing any work.
                if (this.Status != Statuses.Unprocessed) { return this.Status; }

                // Refilling picks up playlist edits made since the settings were chosen; in
                // Standard mode a count mismatch throws here, before any file is touched.
                if (this.SourceType == SourceTypes.Playlist) { this.FillSourceList(); }

                // With nothing to ingest, Status stays Unprocessed so the call can be repeated.
                if (this.Sources == null || this.Sources.Count() == 0) { return Statuses.Unprocessed; }
                // The library backup runs once, before any file is processed.
                if (this.BackupFirst) { MCCore.BackupLibrary(); }

                this.Status = Statuses.Processing;
                Statuses status = Statuses.Completed;

                foreach (SourceItem source in this.Sources)
                {
                    // Each item gets a fresh IngestFile, kept on the SourceItem so that the item's
                    // Status reports that file's outcome.
                    IngestFile ingestFile = new IngestFile(this.Mode, this.IngestType);
                    source.IngestFile = ingestFile;
                    ingestFile.OldFile = source.SourceFile;
                    // A null NewFilename is not passed on, so IngestFile keeps its own value.
                    if (source.NewFilename != null)
                    {
                        ingestFile.NewFilename = source.NewFilename;
                    }

                    ingestFile.NewExtension = this.NewExtension;
                    ingestFile.CloneOnlyStats = this.CloneOnlyStats;
                    ingestFile.DeleteSourceFile = this.DeleteSource;
                    ingestFile.OverrideTypeMatching = this.OverrideTypeMatching;
                    ingestFile.StackAddAsTop = this.AddAsStackTop;
                    ingestFile.StackCloneSource = this.StackClone;

                    IngestFile.Statuses result = ingestFile.Process();
                    // A failed item does not stop the loop; the batch is Failed if any item is not
                    // Completed. Example: 5 items with 1 failure still run all 5 and return
                    // Failed.
                    if (result != IngestFile.Statuses.Completed) { status = Statuses.Failed; }
                }

                this.Status = status;
                return status;
            }
        }

        /// <summary>
        /// Unlike Ingest, this neither refills Sources from the playlist nor runs the BackupFirst
        /// backup; it processes Sources as they stand and reports the outcome through
        /// RunWorkerCompleted.
        /// </summary>
        public void IngestAsync()
        {
            if (this.Status != Statuses.Unprocessed) { return; }
            if (this.Sources == null || this.Sources.Count() == 0) { Status = Statuses.Unprocessed; return; }

            // Set before the worker starts, so a repeated call returns at the first check instead
            // of starting a second worker.
            this.Status = Statuses.Processing;
            this.InitializeBackgroundWorker();
            this.backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// MemberwiseClone copies field references, so the copy shares the Sources list and its
        /// items, the worker and the current Status, and starts with the same event subscribers; a
        /// copy taken after a run will not run again.
        /// </summary>
        public Ingester ShallowCopy()
        {
            return (Ingester)this.MemberwiseClone();
        }
        #endregion

        #region BackgroundWorker
        private void InitializeBackgroundWorker()
        {
            this.backgroundWorker = new BackgroundWorker();
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            this.backgroundWorker.RunWorkerCompleted += new
                RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            this.backgroundWorker.ProgressChanged += new
                    ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
        }

        /// <summary>
        /// backgroundWorker exists only after IngestAsync has been called; before that there is
        /// nothing to cancel.
        /// </summary>
        public void CancelIngestAsync()
        {
            if (this.backgroundWorker != null && this.backgroundWorker.WorkerSupportsCancellation) 
            {
                this.backgroundWorker.CancelAsync();
            }
        }


        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            lock (_locker)
            {
                // Cancellation is checked only between items, so an item already inside Process
                // runs to its end.
                BackgroundWorker worker = sender as BackgroundWorker;

                Statuses status = Statuses.Completed;

                foreach (SourceItem source in this.Sources)
                {
                    // If the operation was canceled by the user,
                    // set the DoWorkEventArgs.Cancel property to true.
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }
                    IngestFile ingestFile = new IngestFile(this.Mode, this.IngestType);
                    source.IngestFile = ingestFile;
                    ingestFile.OldFile = source.SourceFile;
                    if (source.NewFilename != null)
                    {
                        ingestFile.NewFilename = source.NewFilename;
                    }

                    ingestFile.NewExtension = this.NewExtension;
                    ingestFile.CloneOnlyStats = this.CloneOnlyStats;
                    ingestFile.DeleteSourceFile = this.DeleteSource;
                    ingestFile.OverrideTypeMatching = this.OverrideTypeMatching;
                    ingestFile.StackAddAsTop = this.AddAsStackTop;
                    ingestFile.StackCloneSource = this.StackClone;

                    IngestFile.Statuses result = ingestFile.Process();
                    if (result != IngestFile.Statuses.Completed) { 
                        // Status turns Failed as soon as an item fails, while the run is still
                        // going; RunWorkerCompleted sets the final value.
                        Status = Statuses.Failed;
                        status = Statuses.Failed; 
                    }
                    // The value is a 1-based item count, not a percentage: with 4 sources,
                    // subscribers see 1, 2, 3 and 4 in ProgressPercentage.
                    worker.ReportProgress(this.Sources.IndexOf(source) + 1);
                }
                // Ignored when the run was cancelled; RunWorkerCompleted reads it only when there
                // was neither an error nor a cancellation.
                e.Result = status;
            }
        }

        /// <summary>
        /// A cancelled run, or one stopped by an exception, counts as Failed, even if some items
        /// completed.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // First, handle the case where an exception was thrown. Subscribers find it in
            // e.Error.
            if (e.Error != null)
            {
                Status = Statuses.Failed;
            }
            else if (e.Cancelled)
            {
                // Next, handle the case where the user canceled the operation.
                // Note that due to a race condition in
                // the DoWork event handler, the Cancelled
                // flag may not have been set, even though
                // CancelAsync was called.
                Status = Statuses.Failed;
            }
            else
            {
                // e.Result is read only in this branch because RunWorkerCompletedEventArgs.Result
                // throws when Error is set or Cancelled is true.
                Status = (Statuses)e.Result;
            }

            // bubble this event up to anyone using this object.
            if (RunWorkerCompleted != null)
            {
                // Raised after Status is final, so subscribers that read Status see the outcome.
                RunWorkerCompleted(this, e);
            }
        }

        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // bubble this event up to anyone using this object.
            if (ProgressChanged != null)
            {
                ProgressChanged(this, e);
            }
        }

        #endregion

        #endregion

        #region Events

        public event ProgressChangedEventHandler ProgressChanged;

        public event RunWorkerCompletedEventHandler RunWorkerCompleted;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Assigns and notifies only when the value differs, with CallerMemberName supplying the
        /// calling property's name. The handler is copied first so that an unsubscribe between the
        /// check and the call cannot leave it null.
        /// </summary>
        private void SetProperty<T>(ref T field, T value, [CallerMemberName] String name = "")
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }
        }

        #endregion

    }

}
