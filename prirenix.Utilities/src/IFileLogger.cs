namespace prirenix.Utilities
{
    /// <summary>
    /// A log target that writes to a file, with the settings the option groups hand it.
    /// </summary>
    public interface IFileLogger : ISimpleLogTarget
    {
        string TopLevelLogFolderName { get; set; }
        string FileName { get; set; }
        bool RotateLog { get; set; }
        bool DeleteOldLogs { get; set; }
        uint RotateLogDays { get; set; }
    }
}
