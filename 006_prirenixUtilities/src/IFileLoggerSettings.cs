using System.IO;

namespace prirenix.Utilities
{
    /// <summary>
    /// The settings that describe where and how a file log is written.
    /// </summary>
    public interface IFileLoggerSettings
    {
        string FileName { get; set; }
        bool LogWithExe { get; set; }
        string TopLevelLogFolderName { get; set; }
        DirectoryInfo LogDirectory { get; set; }
        bool RotateLog { get; set; }
        bool DeleteOldLogs { get; set; }
        uint DeleteLogDays { get; set; }
    }
}
