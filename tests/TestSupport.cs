/*
 * Holds set-up shared by the test classes: resetting logging, unique temporary folders, the entry
 * assembly's name, and starting and reading a file logger.
 */
using System;
using System.IO;
using NLog;
using prirenix.Utilities;

namespace prirenix.Tests
{
    /// <summary>
    /// Shared set-up: NLog's configuration is one per process, so each test starts from a clean one.
    /// </summary>
    internal static class TestSupport
    {
        public static void ResetLogging()
        {
            // NLog counts DisableLogging calls, so EnableLogging is repeated until every earlier
            // disable is undone.
            while (!LogManager.IsLoggingEnabled())
            {
                LogManager.EnableLogging();
            }
            SimpleLogger.Instance.Configuration.LoggingRules.Clear();
            SimpleLogger.Instance.ActivateConfiguration();
        }

        public static DirectoryInfo NewTempDirectory()
        {
            // The N format gives 32 hex digits without hyphens, so each call makes a new folder.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "prirenix-tests", Guid.NewGuid().ToString("N")));
        }

        public static string EntryName
        {
            get { return System.Reflection.Assembly.GetEntryAssembly().GetName().Name; }
        }

        public static SimpleFileLogger ActivateFileLogger(DirectoryInfo directory)
        {
            var logger = new SimpleFileLogger(new WorkingDirectory { Info = directory });
            logger.ActivateLogger();
            return logger;
        }

        public static string ReadShared(FileInfo file)
        {
            // Flush pushes buffered entries to the file, and FileShare.ReadWrite lets it open
            // while the logger still writes to it.
            LogManager.Flush();
            using (var stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
