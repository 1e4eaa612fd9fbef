/*
 * Declares auto-run options (minimized start, progress display, automatic exit) and how they are
 * loaded and saved.
 */
namespace prirenix.Options
{
	public interface IAutoRunOptions : ICoreOptions
	{
		bool RunMinimized { get; set; }
		AutoRunOptions.ShowProgressStyles ShowProgress { get; set; }
		bool AutoExit { get; set; }

		bool AutoRun { get; set; }

		void LoadAutoRunSettings();
		void SaveAutoRunSettings();
	}
}
