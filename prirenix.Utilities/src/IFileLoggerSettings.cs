namespace prirenix.Utilities
{
    /// <summary>
    /// The settings that describe where and how a file log is written.
    /// </summary>
    public interface IFileLoggerSettings
    {
    }
}
