/*
 * Writes log output to a file by adding two NLog file targets and their rules to the configuration
 * shared through SimpleLogger.Instance. Both targets write to the same file: one takes raw
 * messages from the logger named "unformattedLogger", and the other takes every logger's messages
 * at or above a minimum level, prefixed with a timestamp and the level. The file name comes from
 * the entry assembly's name, with a daily date stamp when RotateLog is set. The folder comes from
 * the WorkingDirectory object. After activation, dated logs older than RotateLogDays can be
 * deleted.
 */
using System;
using System.IO;
using System.Reflection;
using NLog;
using NLog.Targets;
using NLog.Config;

namespace prirenix.Utilities
{
    public class SimpleFileLogger : IFileLogger, ISimpleLogTarget
    {
        public bool LoggerActivated { get; private set; }

        private string _fileName;
        /// <summary>
        /// The getter gives priority to RotateLog and then falls back to the stored name or a
        /// default. For an entry assembly named App it returns "App-Log-&lt;yyyyMMdd&gt;.txt", or
        /// the stored name, or "App-Log.txt".
        /// </summary>
        public virtual string FileName
        {
            get
            {
                lock (threadLocker)
                {
                    if (this.RotateLog)
                    {
                        string releaseName = Assembly.GetEntryAssembly().GetName().Name;
                        // suffix for log file
                        string suffix = "-Log-" + String.Format("{0:yyyyMMdd}", DateTime.Now) + ".txt";

                        return releaseName + suffix;
                    }
                    if (String.IsNullOrEmpty(this._fileName))
                    {
                        string releaseName = Assembly.GetEntryAssembly().GetName().Name;

                        return releaseName + "-Log.txt";
                    }
                    return this._fileName;
                }
            }
            set
            {
                lock (threadLocker)
                {
                    // Only a directory that already exists is rejected here.
                    if (Directory.Exists(value))
                    {
                        throw new ArgumentException("The filename value must be set to a filename path (either full or relative), not a directory path.", "Filename");
                    }

                    if (Path.IsPathRooted(value))
                    {
                        // A rooted path also moves LogDirectory to that path's parent folder.
                        this.LogDirectory = new DirectoryInfo(Path.GetDirectoryName(value));
                    }

                    var logFileInfo = new FileInfo(value);

                    // Only the name part is kept, so "logs\run.txt" stores "run.txt" and the
                    // folder stays as it was.
                    this._fileName = logFileInfo.Name;
                }
            }
        }

        /// <summary>
        /// A new FileInfo is built on each read from LogDirectory and the current FileName.
        /// </summary>
        public FileInfo LogFile
        {
            get
            {
                return new FileInfo(Path.Combine(this.LogDirectory.FullName, this.FileName));
            }
        }

        /// <summary>
        /// The lock is static, so all instances of this class share it.
        /// </summary>
        protected static readonly object threadLocker = new object(); // used for thread lock

        /// <summary>
        /// Both targets are kept so that DeactivateLogger can remove exactly these two from the
        /// rules.
        /// </summary>
        private FileTarget _unformattedTarget;
        private FileTarget _formattedTarget;

        /// <summary>
        /// Backs LogWithExe, TopLevelLogFolderName and LogDirectory.
        /// </summary>
        protected WorkingDirectory Working { get; set; }

        public bool LogWithExe
        {
            get { return Working.WorkingWithExe; }
            set { Working.WorkingWithExe = value; }
        }

        public virtual string TopLevelLogFolderName
        {
            get { return Working.TopLevelWorkingFolderName; }
            set { Working.TopLevelWorkingFolderName = value; }
        }

        public DirectoryInfo LogDirectory
        {
            get
            {
                lock (threadLocker)
                {
                    return Working.Info;
                }
            }
            set
            {
                Working.Info = value;
            }
        }

        public bool RotateLog { get; set; }
        public bool DeleteOldLogs { get; set; }

        /// <summary>
        /// MaxLogAge treats 0 as 7, so the age limit is never zero days.
        /// </summary>
        private uint _rotateLogDays = 7;
        public uint RotateLogDays
        {
            get { return this._rotateLogDays; }
            set { this._rotateLogDays = value; }
        }

        public SimpleFileLogger()
        {
            Working = new WorkingDirectory();
        }
        public SimpleFileLogger(WorkingDirectory workingDirectory)
        {
            Working = workingDirectory;
        }

        public void ActivateLogger()
        {
            ActivateLogger(LogLevel.Info);
        }

        /// <summary>
        /// Both checks of LoggerActivated are needed: the outer one skips the lock once the logger
        /// is active, and the inner one stops a thread that waited on the lock from adding a second
        /// pair of targets. Rule1 is Final and is added before rule2, so messages from
        /// "unformattedLogger" stop at the raw target and never also get a formatted copy.
        /// </summary>
        public void ActivateLogger(LogLevel minLevel)
        {
            if (!this.LoggerActivated) // threads could be waiting to enter lock, don't allow them to rerun this
            {
                lock (threadLocker)
                {
                    if (!this.LoggerActivated) // another thread could already be done, don't allow them to rerun this
                    {
                        // create log target
                        this._unformattedTarget = new FileTarget
                        {
                            Name = "unformattedFileTarget",
                            FileName = this.LogFile.FullName,
                            Layout = "${message}"
                        };

                        // define log target
                        SimpleLogger.Instance.Configuration.AddTarget("unformattedFileTarget", this._unformattedTarget);

                        // define new rule
                        var rule1 = new LoggingRule("unformattedLogger", LogLevel.Trace, this._unformattedTarget) { Final = true };

                        // add new rule
                        SimpleLogger.Instance.Configuration.LoggingRules.Add(rule1);


                        // create log target
                        this._formattedTarget = new FileTarget
                        {
                            Name = "formattedFileTarget",
                            FileName = this.LogFile.FullName,
                            Layout = "${longdate} ${uppercase:${level}} ${message}"
                        };

                        // define log target
                        SimpleLogger.Instance.Configuration.AddTarget("formattedFileTarget", this._formattedTarget);

                        // define new rule
                        var rule2 = new LoggingRule("*", minLevel, this._formattedTarget);

                        // add new rule
                        SimpleLogger.Instance.Configuration.LoggingRules.Add(rule2);

                        // activate new configuration
                        SimpleLogger.Instance.ActivateConfiguration();

                        // This flag is set before RotateLogs runs. If deleting a file throws, the
                        // logger still counts as active.
                        this.LoggerActivated = true;

                        RotateLogs();
                    }
                }
            }
        }

        /// <summary>
        /// Only the targets are taken out. The rules stay in the configuration with no targets, and
        /// ReconfigExistingLoggers makes live loggers see the change.
        /// </summary>
        public void DeactivateLogger()
        {
            if (this.LoggerActivated)
            {
                lock (threadLocker)
                {

                    if (this.LoggerActivated) // another thread could already be done, don't allow them to rerun this
                    {
                        // remove all targets from all logger objects
                        foreach (LoggingRule loggingRule in SimpleLogger.Instance.Configuration.LoggingRules)
                        {
                            loggingRule.Targets.Remove(this._unformattedTarget);
                            loggingRule.Targets.Remove(this._formattedTarget);
                        }
                    }
                    // This runs even when another thread has already deactivated the logger.
                    LogManager.ReconfigExistingLoggers();
                    this.LoggerActivated = false;
                }
            }
        }

        /// <summary>
        /// The method runs only when both RotateLog and DeleteOldLogs are set. The pattern matches
        /// the dated names built by FileName. With RotateLogDays = 3, every matching file created
        /// more than three days before now is deleted, which leaves today's file.
        /// </summary>
        private void RotateLogs()
        {
            if (this.RotateLog && this.DeleteOldLogs)
            {
                string releaseName = Assembly.GetEntryAssembly().GetName().Name;
                string pattern = releaseName + "-Log-*.txt";

                FileInfo[] files = this.LogDirectory.GetFiles(pattern, SearchOption.TopDirectoryOnly);

                foreach (FileInfo file in files)
                {
                    // Age is judged by the file's creation time, not by the date in its name.
                    if (file.CreationTime < DateTime.Now.Subtract(TimeSpan.FromDays(MaxLogAge())))
                    {
                        file.Delete();
                    }
                }
            }
        }

        private double MaxLogAge()
        {
            if (this.RotateLogDays == 0)
            {
                return 7;
            }

            return this.RotateLogDays;
        }

    }
}
