/*
 * Command-line entry point that upgrades stored settings, sets up file and console logging, and
 * parses the arguments into a shared ConditionalPlayPlaylist. It then asks that object to play and
 * turns its answer into the process exit code. Main calls UpdateSettings, InitializeLog and
 * RunProgram in that order. RunProgram parses before playing because parsing is what fills the
 * player's playlist, zone and flag properties. Parse errors surface as exceptions that Main logs
 * and reports as Failed, while the help option ends the process from inside parsing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using Mono.Options;
using prirenix.Options;
using prirenix.Utilities;
using ConsoleLogger = prirenix.Utilities.SimpleConsoleLogger;
using GlobalOptions = prirenix.Options.StockGlobalOptions;
using Logger = prirenix.Utilities.SimpleLogger;

namespace MCPlayIfNotPlaying
{
    class Program
    {
        /// <summary>
        /// Created on first read of Options; later reads return that same instance until the setter
        /// replaces it.
        /// </summary>
        private static GlobalOptions _options = null;
        internal static GlobalOptions Options
        {
            get
            {
                if (_options == null)
                {
                    _options = new GlobalOptions();
                }

                return _options;
            }
            set { _options = value; }
        }

        /// <summary>
        /// Backing value for ExitType, holding the integer that Main returns as the process exit
        /// code.
        /// </summary>
        private static int _exitCode = 0;
        /// <summary>
        /// The values double as process exit codes: 0 when ConditionalPlay returned true, 1 when it
        /// returned false, 2 when an exception reached Main.
        /// </summary>
        internal enum ExitTypes : int
        {
            Normal = 0,
            Cancelled = 1,
            Failed = 2
        };
        internal static ExitTypes ExitType
        {
            get { return (ExitTypes)_exitCode; }
            set { _exitCode = (int)value; }
        }

        internal static string AppName
        {
            get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Name; }
        }

        internal static string AppVersion
        {
            get
            {
                StringBuilder b = new StringBuilder();
                b.Append(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + ".");
                b.Append(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString() + ".");
                b.Append(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Build.ToString());
                return b.ToString();
            }
        }

        internal static string AppAuthor
        {
            get { return "prirenix"; }
        }

        internal static string AppNameText
        {
            get
            {
                // Builds the banner line written at the start of each run's log: name, author in
                // parentheses, then "v" and the version.
                StringBuilder b = new StringBuilder();
                b.Append(AppName);
                b.Append(" (by " + AppAuthor + ")");
                b.Append(" v" + AppVersion);
                return b.ToString();
            }
        }

        internal static string AppUrl
        {
            get { return "http://prirenix.com/"; }
        }

        /// <summary>
        /// Shared by the option callbacks in ParseCommandLine, which fill its properties, and by
        /// RunProgram, which afterwards calls ConditionalPlay on it.
        /// </summary>
        private static ConditionalPlayPlaylist _conditionalPlayer = null;
        private static ConditionalPlayPlaylist ConditionalPlayer
        {
            get
            {
                if (_conditionalPlayer == null)
                {
                    _conditionalPlayer = new ConditionalPlayPlaylist();
                }

                return _conditionalPlayer;
            }
        }

        static int Main(string[] args)
        {
            // Runs before logging so that Upgrade can bring earlier settings, FirstRunCompleted
            // included, forward before InitializeLog reads them.
            UpdateSettings();
            InitializeLog();

            try
            {
                Program.ExitType = Program.RunProgram(args);

                return (int)Program.ExitType;
            }
            catch (Exception ex)
            {
                // Exceptions from parsing or playing end here and become exit code 2. For example,
                // starting with no arguments throws in ParseCommandLine, is logged, and returns 2.
                Logger.Instance.AddLogMessage("Unhandled Exception:");
                Logger.Instance.AddLogMessage(ex);
                Logger.Instance.AddLogMessage();

                Program.ExitType = ExitTypes.Failed;
                return (int)Program.ExitType;
            }
        }

        private static void InitializeLog()
        {
            // FirstRunCompleted defaults to False. The first run therefore stores logger options
            // with rotation and old-log deletion enabled, then sets the flag and saves it, so
            // later runs load the stored logger settings instead.
            if (!Properties.Settings.Default.FirstRunCompleted)
            { // First Run -- Actions to take on first run.
                LoggerOptions settings = new LoggerOptions
                {
                    RotateLog = true,
                    DeleteOldLogs = true
                };

                Program.Options.LoadLoggerSettings(settings);

                Properties.Settings.Default.FirstRunCompleted = true;
                Properties.Settings.Default.Save();
            }
            else
            {
                Program.Options.LoadLoggerSettings();
            }

            // The file logger is built from whichever settings were just loaded, and those
            // settings are written back so they persist.
            Program.Options.SetupFileLogger();
            Program.Options.SaveLoggerSettings();

            {
                ConsoleLogger logger = new ConsoleLogger();
                logger.ActivateLogger();

                Logger.Instance.AddLogMessage();
                Logger.Instance.AddLogMessage("----------------------------------------");
                Logger.Instance.AddLogMessage(Program.AppNameText);
                Logger.Instance.AddLogMessage("----------------------------------------");
            }
        }

        private static void UpdateSettings()
        {
            // A true flag, which is the default, triggers Upgrade to pull in values saved by an
            // earlier application version. Clearing and saving the flag stops this from repeating
            // on later runs.
            if (Properties.Settings.Default.UpdateSettings)
            {
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.UpdateSettings = false;
                Properties.Settings.Default.Save();
            }
        }

        private static ExitTypes RunProgram(string[] args)
        {
            // ParseCommandLine shows help as necessary and exits...
            ParseCommandLine();

            // A true result maps to Normal (0) and false to Cancelled (1).
            if (Program.ConditionalPlayer.ConditionalPlay())
            {
                Program.ExitType = ExitTypes.Normal;
            }
            else
            {
                Program.ExitType = ExitTypes.Cancelled;
            }

            // Return to command prompt...

            Logger.Instance.AddLogMessage("----------------------------------------");

            return Program.ExitType;
        }

        /// <summary>
        /// Command Line Parsing using NDesk.Options to parse additional results.  Thanks!
        /// </summary>
        private static void ParseCommandLine()
        {
            // Set by the help callback during Parse and checked only after parsing succeeds, so
            // help is honoured even alongside valid options.
            bool show_help = false;

            // Each entry pairs a prototype with a description and a callback that runs during
            // Parse. A trailing "=" marks a required value. Entries without it are flags whose
            // callback gets a non-null value when the flag is given, which is what the null checks
            // test. The zone option converts its value to int, and text that does not convert
            // makes Parse throw an OptionException.
            OptionSet p = new OptionSet() 
            {
                { 
                    "p|playlist=", 
                    "the path to the {PLAYLIST} to process in Media Center.",
                    v =>
                    {
                        // An empty value is skipped, leaving PlaylistPath unchanged for the final
                        // check below.
                        if (!string.IsNullOrEmpty(v))
                        {
                            Program.ConditionalPlayer.PlaylistPath = v;
                        }
                    }
                },
                { 
                    "z|zone=",
                    "the {ZONE INDEX} with which to play the selected playlist.  To select the currently active zone, use -1 or omit this option.",
                    (int v) => Program.ConditionalPlayer.ZoneIndex = v
                },
                { 
                    "LaunchMC", 
                    "default behavior requires that MC is already running.  To launch MC instead, include this flag.",
                    v =>
                    {
                        if (v != null)
                        {
                            Program.ConditionalPlayer.LaunchMC = true;
                        }
                    }
                },
                { 
                    "DetachDisplay", 
                    "this detaches the display before playing the new playlist.",
                    v =>
                    {
                        if (v != null)
                        {
                            Program.ConditionalPlayer.DetachDisplay = true;
                        }
                    }
                },
                { 
                    "PausedIsNotPlaying", 
                    "default behavior considers Paused playstate the same as Playing playstate.  To override this, include this flag.",
                    v =>
                    {
                        if (v != null)
                        {
                            Program.ConditionalPlayer.PausedIsNotPlaying = true;
                        }
                    }
                },
                { 
                    "h|help", 
                    "show this message and exit",
                    v => show_help = v != null 
                }
            };

            // Reads the process arguments directly. Element 0 is the executable path, so a run
            // with nothing after it fails at once with the missing-playlist error.
            List<string> args = Environment.GetCommandLineArgs().ToList();
            if (args != null && args.Count > 0)
            {
                args.RemoveAt(0); // Remove executable...

                if (args.Count == 0)
                {
                    throw new ArgumentException("Command Line Error:  No valid --playlist path provided to process");
                }
            }

            List<string> extra;
            try
            {
                // Parse runs the callbacks and returns the arguments it did not recognize. Option
                // errors, such as a non-numeric zone, are rewrapped as InvalidOperationException
                // carrying the parser's message.
                extra = p.Parse(args);
            }
            catch (OptionException e)
            {
                StringBuilder err = new StringBuilder("Command Line Error" + Environment.NewLine);
                err.AppendLine("  Parsing Error:");
                err.AppendLine("  " + e.Message);

                throw new InvalidOperationException(err.ToString(), e);
            }

            if (show_help == true)
            {
                ShowHelp(p);
                // Environment.Exit ends the process with code 1 at once, so the rest of parsing,
                // RunProgram and Main's return are skipped.
                Environment.Exit(1);
            }

            if (extra != null && extra.Count > 0)
            {
                // Leftover arguments are listed one per line, so a stray "foo" yields a message
                // ending with "  foo".
                StringBuilder err = new StringBuilder("Command Line Error" + Environment.NewLine);
                err.AppendLine("  Unrecognized Command Line Options Provided:");
                foreach (string item in extra)
                {
                    err.AppendLine("  " + item);
                }

                throw new ArgumentException(err.ToString());
            }

            // Only run if we have the right parameters...
            if (string.IsNullOrEmpty(Program.ConditionalPlayer.PlaylistPath))
            {
                // Thrown when PlaylistPath is still null or empty after parsing; like the other
                // parse errors, Main turns it into exit code 2.
                throw new ArgumentException("Command Line Error:  No valid --playlist path provided to process");
            }
        }

        private static void ShowHelp(OptionSet p)
        {
            System.Console.WriteLine();
            System.Console.WriteLine("Usage: --playlist=\"Path\\to\\MC Playlist\" [OPTIONS]");
            System.Console.WriteLine("If MC is not currently playing, play the provided playlist.");
            System.Console.WriteLine("If no --playlist is provided an error is returned.");
            System.Console.WriteLine();
            System.Console.WriteLine("Options:");
            p.WriteOptionDescriptions(Console.Out);

            System.Console.WriteLine();
            System.Console.WriteLine("Press any key to exit.");
            // Holds the help text on screen until a key is pressed; the caller exits right after.
            System.Console.ReadKey();
        }
    }
}
