using System;
using System.IO;
using System.Reflection;

namespace prirenix.Utilities
{
    public class FileLoggerSettings : IFileLoggerSettings
    {
        /// <summary>
        /// Static, so one lock is shared by every instance's FileName getter and setter.
        /// </summary>
        private static readonly object threadLocker = new object();
        private string _fileName;

        public FileLoggerSettings()
        {
        }

        /// <summary>
        /// The file that will be used for the log.
        /// </summary>
        /// <remarks>This can be a file name (string.txt) or a full path with file name of file (c:\some\folder\myLog.txt).  
        /// If a full path name is used, it will override the LogDirectory setting.
        /// Do not provide a directory as the Filename value ( newLogOb.Filename = "c:\temp"; ), as this will cause an exception.</remarks>
        public string FileName {
            get {
                lock (threadLocker) {
                    if (RotateLog){
                        // When RotateLog is on, the stored name is ignored and a date-stamped name
                        // is built, e.g. "App-Log-20240315.txt"; a new file name results each
                        // calendar day.
                        return Assembly.GetEntryAssembly().GetName().Name + "-Log-" + string.Format("{0:yyyyMMdd}.txt", DateTime.Now);
                    }
                    else if (string.IsNullOrEmpty(_fileName))
                    {
                        // Fallback when nothing was set or RotateLog is off with an empty name:
                        // "<entry assembly name>-Log.txt".
                        return Assembly.GetEntryAssembly().GetName().Name + "-Log.txt";
                    }
                    return _fileName;
                }
            }
            set
            {
                lock (threadLocker)
                {
                    if (Directory.Exists(value)){
                        throw new ArgumentException("The filename value must be set to a filename path (either full or relative), not a directory path.", "Filename");
                    }

                    // A rooted value moves LogDirectory to that value's folder, replacing any
                    // directory set before.
                    if (Path.IsPathRooted(value)){
                        LogDirectory = new DirectoryInfo(Path.GetDirectoryName(value));
                    }

                    // Only the file part is kept, so the directory of a rooted path lives in
                    // LogDirectory and a relative folder prefix is dropped.
                    var tmpInfo = new FileInfo(value);
                    _fileName = tmpInfo.Name;
                }
            }
        }
        /// <summary>
        /// Indicates whether the log directory should inlcude the name of the running executable.
        /// </summary>
        public bool LogWithExe { get; set; }

        /// <summary>
        /// The top-level log folder name ( as C:\ProgramData\YOUR_FOLDER_NAME_HERE ).
        /// </summary>
        public string TopLevelLogFolderName { get; set; }

        /// <summary>
        /// The direcotry in which logs will be stored.
        /// </summary>
        public DirectoryInfo LogDirectory { get; set; }

        /// <summary>
        /// Indicates whether new logs should be created based on the date the value of <see cref="FileName"/>.
        /// </summary>
        public bool RotateLog { get; set; }

        /// <summary>
        /// Indicates whether old logs should be deleted automatically.
        /// </summary>
        public bool DeleteOldLogs { get; set; }

        /// <summary>
        /// Default retention of 7 days; being unsigned, it cannot go below zero.
        /// </summary>
        private uint _deleteLogDays = 7;
        /// <summary>
        /// The number of days of logs to keep.
        /// </summary>
        public uint DeleteLogDays {
            get {
                return _deleteLogDays;
            }
            set
            {
                _deleteLogDays = value;
            }
        }

    }
}
