/*
 * Holds application-wide state: the shared options object, an exit status stored as an int behind
 * an enum, and name and version text read from the executing assembly. UpdateSettings migrates
 * saved user settings once. Options must be assigned before InitializeLog runs, because it loads
 * the logger settings, sets up the file logger and then writes a header.
 */
using System;
using System.Windows.Forms;
using prirenix.Utilities;
using Logger = prirenix.Utilities.SimpleLogger;

namespace prirenix.Options
{
	static class Program
	{
		/// <summary>
		/// Stored as an int so that ExitType casts both ways; the initial value 0 is
		/// ExitTypes.Normal.
		/// </summary>
		private static int exitCode = Convert.ToInt32(ExitTypes.Normal);

		internal static StockGlobalOptions Options { get; set; }

		internal enum ExitTypes
		{
			Normal,
			Cancelled,
			Failed
		}
		internal static ExitTypes ExitType
		{
			get { return (ExitTypes)exitCode; }
			set { exitCode = (int)value; }
		}

		internal static string AppName { get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Name; } }
		internal static string AppVersion { get
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + ".");
			sb.Append(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString() + ".");
			sb.Append(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Build.ToString());
			return sb.ToString();
		} }
		internal static string AppAuthor { get { return "prirenix"; } }
		/// <summary>
		/// Combines name, author and version, e.g. "App (by prirenix) v2.5.7", used as the log
		/// header.
		/// </summary>
		internal static string AppNameText
		{
			get
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.Append(AppName);
				sb.Append(" (by " + AppAuthor + ")");
				sb.Append(" v" + AppVersion);
				return sb.ToString();
			}
		}
		internal static string AppUrl { get { return "http://prirenix.example/"; } }

		static void UpdateSettings()
		{
			// The flag lets Upgrade run only once, and saving the cleared flag stops later starts
			// from repeating it.
			if (prirenix.Options.Properties.Settings.Default.UpdateSettings)
			{
				prirenix.Options.Properties.Settings.Default.Upgrade();
				prirenix.Options.Properties.Settings.Default.UpdateSettings = false;
				prirenix.Options.Properties.Settings.Default.Save();
			}
		}

		static void InitializeLog()
		{
			// Settings are loaded before SetupFileLogger runs, and a null Options throws here.
			Options.LoadLoggerSettings();
			Options.SetupFileLogger();
			// Writes a dashed banner around AppNameText into the log.
			Logger.Instance.AddLogMessage();
			Logger.Instance.AddLogMessage("----------------------------------------");
			Logger.Instance.AddLogMessage(AppNameText);
			Logger.Instance.AddLogMessage("----------------------------------------");
		}
	}
}
