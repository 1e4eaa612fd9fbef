/*
 * Keeps the logging options, whose setters enforce dependencies by setting one another: turning
 * something off clears what depends on it, and turning something on sets what it needs. Settings
 * are loaded from the user-scoped store or copied from another ILoggerOptions, and saved back to
 * the store. SetupFileLogger turns the current values into an active file logger published through
 * LogFileInstance.
 */
using prirenix.Utilities;

namespace prirenix.Options
{
    public class LoggerOptions : CoreOptions, ILoggerOptions
    {
        #region member variable for ILoggerOptions (_saveLog)

        private bool _saveLog = true;

        #endregion

        #region member variable for ILoggerOptions (_rotateLog)

        private bool _rotateLog;

        #endregion

        #region member variable for LoggerOptions (DeleteOldLogs)

        private bool _deleteOldLogs;

        #endregion

        #region member variable (RotateLogDays)

        private uint _rotateLogDays;

        #endregion

        #region member variable (_logFileInstance)

        private IFileLogger _logFileInstance;

        #endregion

        #region member variable (_logFilename)

        private string _logFilename;

        #endregion

        public bool SaveLog
        {
            get { return _saveLog; }
            set
            {
                SetOptionsProperty(ref _saveLog, value);
                // Clearing SaveLog cascades to RotateLog being set false, which in turn clears
                // DeleteOldLogs; setting SaveLog true turns nothing else on.
                if (!value)
                    RotateLog = false;
            }
        }

        public string LogFilename
        {
            get { return _logFilename; }
            set
            {
                SetOptionsProperty(ref _logFilename, value);
                // A fixed file name and daily rotation exclude each other: a non-empty name turns
                // rotation off, and turning rotation on below clears the name.
                if (!string.IsNullOrEmpty(value))
                    RotateLog = false;
            }
        }

        public bool RotateLog
        {
            get { return _rotateLog; }
            set
            {
                SetOptionsProperty(ref _rotateLog, value);
                if (!value)
                {
                    DeleteOldLogs = false;
                }
                else
                {
                    LogFilename = string.Empty;
                }
            }
        }

        public bool DeleteOldLogs
        {
            get { return _deleteOldLogs; }
            set
            {
                SetOptionsProperty(ref _deleteOldLogs, value);
                if (value)
                {
                    RotateLog = true;
                }
                // Runs on every assignment, true or false, so a zero day count becomes 7 whenever
                // DeleteOldLogs is set.
                if (RotateLogDays == 0)
                {
                    RotateLogDays = 7;
                }
            }
        }

        public uint RotateLogDays
        {
            get { return _rotateLogDays; }
            set
            {
                SetOptionsProperty(ref _rotateLogDays, value);
                // Assigning 0 clears DeleteOldLogs, whose setter then sees 0 and assigns 7, so the
                // count ends at 7 rather than 0.
                if (0 == value)
                {
                    DeleteOldLogs = false;
                }
            }
        }

        public IFileLogger LogFileInstance
        {
            get { return _logFileInstance; }
            private set { SetOptionsProperty(ref _logFileInstance, value); }
        }

        public void LoadLoggerSettings()
        {
            // Logging
            SaveLog = Properties.Settings.Default.SaveLog;
            LogFilename = Properties.Settings.Default.LogFilename;
            // Order matters because each setter cascades: RotateLog loaded as true clears the
            // LogFilename just loaded, and DeleteOldLogs loaded as true forces RotateLog on.
            RotateLog = Properties.Settings.Default.RotateLog;
            DeleteOldLogs = Properties.Settings.Default.DeleteOldLogs;

            // 257 matches the panel's day counter maximum; a larger stored value is clamped here
            // and written back, so the Save below replaces it in the store.
            if (Properties.Settings.Default.RotateLogDays <= 257)
                RotateLogDays = Properties.Settings.Default.RotateLogDays;
            else
            {
                RotateLogDays = 257;
                Properties.Settings.Default.RotateLogDays = 257;
            }

            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Applies the same order and clamp but leaves the settings store untouched.
        /// </summary>
        public void LoadLoggerSettings(ILoggerOptions defaultSettings)
        {
            SaveLog = defaultSettings.SaveLog;
            LogFilename = defaultSettings.LogFilename;
            RotateLog = defaultSettings.RotateLog;
            DeleteOldLogs = defaultSettings.DeleteOldLogs;

            if (defaultSettings.RotateLogDays <= 257)
                RotateLogDays = defaultSettings.RotateLogDays;
            else
                RotateLogDays = 257;
        }

        public void SaveLoggerSettings()
        {
            Properties.Settings.Default.SaveLog = SaveLog;
            Properties.Settings.Default.LogFilename = LogFilename;
            Properties.Settings.Default.RotateLog = RotateLog;
            Properties.Settings.Default.DeleteOldLogs = DeleteOldLogs;
            Properties.Settings.Default.RotateLogDays = RotateLogDays;
            Properties.Settings.Default.Save();
        }

        public void SetupFileLogger()
        {
            // With SaveLog false nothing is built and LogFileInstance keeps what it held; each
            // call with SaveLog true builds and activates a new SimpleFileLogger and replaces the
            // reference.
            if (SaveLog)
            {
                IFileLogger logInstance = new SimpleFileLogger();
                if (!string.IsNullOrEmpty(Program.AppAuthor))
                    logInstance.TopLevelLogFolderName = Program.AppAuthor;
                if (!string.IsNullOrEmpty(LogFilename))
                    logInstance.FileName = LogFilename;
                logInstance.RotateLog = RotateLog;
                logInstance.DeleteOldLogs = DeleteOldLogs;
                logInstance.RotateLogDays = RotateLogDays;

                logInstance.ActivateLogger();

                LogFileInstance = logInstance;
            }
        }
    }
}
