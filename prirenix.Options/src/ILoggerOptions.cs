/*
 * Declares log-file options, including rotation and deletion of old logs by day count, how they
 * are loaded and saved, and file-logger setup.
 */
using prirenix.Utilities;

namespace prirenix.Options
{
	public interface ILoggerOptions : ICoreOptions
	{
		bool SaveLog { get; set; }
		string LogFilename { get; set; }
		bool RotateLog { get; set; }
		bool DeleteOldLogs { get; set; }
		uint RotateLogDays { get; set; }

		IFileLogger LogFileInstance { get; }

		void LoadLoggerSettings();
		void SaveLoggerSettings();
		void SetupFileLogger();
	}
}
