/*
 * Presents one options object that implements the auto-run, logger and working-directory
 * interfaces. It holds a LoggerOptions, an AutoRunOptions and a WorkingDirectoryOptions and passes
 * every property and load or save call straight to the matching one. The constructor creates the
 * three parts and subscribes to each one's PropertyChanged. Each handler re-raises the event with
 * this object as sender and the child's PropertyName unchanged, so a subscriber such as the logger
 * panel sees names like SaveLog on the aggregate. Cascades and range checks stay in the child
 * classes.
 */
using System.ComponentModel;
using prirenix.Utilities;

namespace prirenix.Options
{
    /// <summary>
    /// ConfigChanged is inherited from CoreOptions and kept on this object itself; setting it does
    /// not touch the children's own ConfigChanged flags, while theirs, when raised, are forwarded
    /// under the same name.
    /// </summary>
    public class StockGlobalOptions : CoreOptions, 
                                      IAutoRunOptions, 
                                      ILoggerOptions,
                                      INotifyPropertyChanged,
                                      IWorkingDirectoryOptions
    {
        #region ILoggerOptions region

        private LoggerOptions _loggerOptions;

        public bool SaveLog
        {
            get { return _loggerOptions.SaveLog; }
            // Cascaded changes inside LoggerOptions, such as RotateLog being cleared, each arrive
            // here as a separate forwarded event.
            set { _loggerOptions.SaveLog = value; }
        }

        public string LogFilename
        {
            get { return _loggerOptions.LogFilename; }
            set { _loggerOptions.LogFilename = value; }
        }

        public bool RotateLog
        {
            get { return _loggerOptions.RotateLog; }
            set { _loggerOptions.RotateLog = value; }
        }

        public bool DeleteOldLogs
        {
            get { return _loggerOptions.DeleteOldLogs; }
            set { _loggerOptions.DeleteOldLogs = value; }
        }

        public uint RotateLogDays
        {
            get { return _loggerOptions.RotateLogDays; }
            set { _loggerOptions.RotateLogDays = value; }
        }

        /// <summary>
        /// Read-only here; it is assigned only by LoggerOptions.SetupFileLogger, which is reached
        /// through SetupFileLogger below.
        /// </summary>
        public IFileLogger LogFileInstance
        {
            get { return _loggerOptions.LogFileInstance; }
        }

        public void LoadLoggerSettings()
        {
            _loggerOptions.LoadLoggerSettings();
        }

        public void LoadLoggerSettings(ILoggerOptions defaultSettings)
        {
            _loggerOptions.LoadLoggerSettings(defaultSettings);
        }

        public void SaveLoggerSettings()
        {
            _loggerOptions.SaveLoggerSettings();
        }

        public void SetupFileLogger()
        {
            _loggerOptions.SetupFileLogger();
        }

        #endregion
        #region newer style region (under development)

        private void InitLoggerOptions()
        {
            _loggerOptions = new LoggerOptions();
            _loggerOptions.PropertyChanged += _loggerOptions_PropertyChanged;
        }

        /// <summary>
        /// receives and passes along notice to subscribers that
        /// a property has changed in _loggerOptions.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _loggerOptions_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The child's event args are passed on unchanged, so their PropertyName names the
            // child property, which has the same name on this class.
            OnPropertyChanged(this, e);
        }

        #endregion

        #region IAutoRunOptions region

        private AutoRunOptions _autoRunOptions;

        public bool RunMinimized
        {
            get { return _autoRunOptions.RunMinimized; }
            set { _autoRunOptions.RunMinimized = value; }
        }

        public AutoRunOptions.ShowProgressStyles ShowProgress
        {
            get { return _autoRunOptions.ShowProgress; }
            set { _autoRunOptions.ShowProgress = value; }
        }


        public bool AutoExit
        {
            get { return _autoRunOptions.AutoExit; }
            set { _autoRunOptions.AutoExit = value; }
        }

        /// <summary>
        /// Private, so AutoExitIfSucceeded is reachable only from inside this class, although the
        /// child keeps its own public property.
        /// </summary>
        private bool AutoExitIfSucceeded
        {
            get { return _autoRunOptions.AutoExitIfSucceeded; }
            set { _autoRunOptions.AutoExitIfSucceeded = value; }
        }

        public bool AutoRun
        {
            get { return _autoRunOptions.AutoRun; }
            set { _autoRunOptions.AutoRun = value; }
        }

        /// <summary>
        /// Only ShowProgress and AutoExit travel through these two calls.
        /// </summary>
        public void LoadAutoRunSettings()
        {
            _autoRunOptions.LoadAutoRunSettings();
        }

        public void SaveAutoRunSettings()
         {
            _autoRunOptions.SaveAutoRunSettings();
         }

        #endregion
        #region newer style region (under development)

        private void InitAutoRunOptions()
        {
            _autoRunOptions = new AutoRunOptions();
            _autoRunOptions.PropertyChanged += _autoRunOptions_PropertyChanged;
        }


        /// <summary>
        /// receives and passes along notice to subscribers that a 
        /// property has changed in _autoRunOptions.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _autoRunOptions_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(this, e);
        }

        #endregion

        /// <summary>
        /// Each Init method must run before any delegating member is used, because the part fields
        /// start null; the order among the three does not matter, since none reads another.
        /// </summary>
        public StockGlobalOptions() : base()
        {
            InitWorkingDirectoryOptions();
            InitAutoRunOptions();
            InitLoggerOptions();
        }

        #region IWorkingDirectoryOptions region

        /// <summary>
        /// Unlike the other parts, its WorkDirectory getter creates a default on first read, so the
        /// first read through this class also raises a forwarded event.
        /// </summary>
        private WorkingDirectoryOptions _workDirectoryOptions;

        public WorkingDirectory WorkDirectory
        {
            get { return _workDirectoryOptions.WorkDirectory; }
            set { _workDirectoryOptions.WorkDirectory = value; }
        }
        #endregion
        #region newer style region (under development)

        private void InitWorkingDirectoryOptions()
        {
            _workDirectoryOptions = new WorkingDirectoryOptions();
            _workDirectoryOptions.PropertyChanged += _workDirectoryOptions_PropertyChanged;
        }

        /// <summary>
        /// receives and passes along notice to subscribers that 
        /// a property has changed in _workDirectoryOptions.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _workDirectoryOptions_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(this, e);
        }

        #endregion
    }
}
