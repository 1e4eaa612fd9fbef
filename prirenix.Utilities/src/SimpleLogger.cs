/*
 * Holds one process-wide NLog LoggingConfiguration behind a lazily created singleton. The target
 * classes add targets and rules to it and then call ActivateConfiguration to hand it to
 * LogManager. Messages go through two static NLog loggers: one named after this class, and
 * "unformattedLogger", which the file logger routes to a timestamp-free layout. AddLogMessage
 * splits multi-line text and sends blank lines to the unformatted logger so they appear as bare
 * empty lines.
 */
using NLog;
using NLog.Config;
using System;

namespace prirenix.Utilities
{
    public class SimpleLogger
    {

        /// <summary>
        /// The logger is named after this class, so it is matched by the "*" rules.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// This name must match the "unformattedLogger" rule pattern in SimpleFileLogger for blank
        /// lines to bypass the formatted layout.
        /// </summary>
        private static Logger _unformattedLogger = LogManager.GetLogger("unformattedLogger");
        private static readonly object _threadLock = new object(); // used for thread lock
        private static SimpleLogger _simpleLoggerInstance = null;

        private LoggingConfiguration _configuration;

        /// <summary>
        /// The instance is created with double-checked locking. _threadLock is also held by
        /// Configuration and ActivateConfiguration.
        /// </summary>
        public static SimpleLogger Instance
        {
            get {
                if (_simpleLoggerInstance == null)
                {
                    lock (_threadLock)
                    {
                        if (_simpleLoggerInstance == null)
                        {
                            _simpleLoggerInstance = new SimpleLogger();
                        }
                    }
                }
                return _simpleLoggerInstance;
            }
        }

        /// <summary>
        /// The configuration is created on first read, and the same object is returned afterwards,
        /// so targets and rules from all loggers accumulate in it.
        /// </summary>
        public LoggingConfiguration Configuration
        {
            get {
                lock (_threadLock)
                {
                    if (_configuration == null)
                    {
                        _configuration = new LoggingConfiguration();
                    }
                    return _configuration;
                }
            }
            private set { _configuration = value; }
        }

        /// <summary>
        /// Inside this class, an unqualified LogLevel refers to this enum, not to NLog.LogLevel.
        /// </summary>
        public enum LogLevel
        {
            // https://github.com/NLog/NLog/wiki/Log-levels
            Debug = -1,
            Info = 0,
            Warn = 1,
            Error = 2,
            Fatal = 3
        }

        private SimpleLogger()
        {
            
        }

        public void ActivateConfiguration()
        {
            lock (_threadLock)
            {
                // Reading Instance.Configuration takes _threadLock again, which works because C#
                // locks are reentrant for the same thread.
                LogManager.Configuration = SimpleLogger.Instance.Configuration;
                LogManager.Configuration.Reload();
            }
        }

        /// <summary>
        /// NLog counts DisableLogging calls against EnableLogging calls, so the loop calls
        /// DisableLogging until the count reports logging as off.
        /// </summary>
        public void DeactivateLogging()
        {
            while (LogManager.IsLoggingEnabled())
            {
                LogManager.DisableLogging();
            }
        }

        /// <summary>
        /// The target is returned so the caller can deactivate it later.
        /// </summary>
        public ISimpleLogTarget ActivateSimpleLogBox(System.Windows.Forms.Control control)
        {
            var simpleLogger = new SimpleFormControlLogger(control);
            simpleLogger.ActivateLogger();
            return simpleLogger;
        }


        /// <summary>
        /// On Windows, "a\r\nb\r\n\r\n" has every trailing CR and LF trimmed to give "a\r\nb",
        /// which splits into "a" and "b". A message of only "\r\n" becomes one empty line. Text
        /// without the full Environment.NewLine sequence is logged as a single line, and a null
        /// message throws at Contains.
        /// </summary>
        public void AddLogMessage(string message)
        {
            // now deal with crlf stuff
            var lineSet = new System.Collections.Generic.List<String>();

            if (message.Contains(Environment.NewLine))
            {
                // remove empty ending
                message = message.TrimEnd(Environment.NewLine.ToCharArray());
                if (message.Length <= 0)
                {
                    lineSet.Add(String.Empty);
                }
                else
                {
                    string[] tmpLines = message.Split(new String[] { Environment.NewLine }, StringSplitOptions.None);
                    foreach (string line in tmpLines)
                    {
                        lineSet.Add(line);
                    }
                }
            }
            else
            {
                lineSet.Add(message);
            }

            foreach (string line in lineSet)
            {
                // Whitespace-only lines go to the unformatted logger, so the file gets an empty
                // line without a timestamp or level prefix.
                if (String.IsNullOrWhiteSpace(line))
                {
                    _unformattedLogger.Info(line);
                }
                else
                {
                    _logger.Info(line);
                }
            }
        }

        /// <summary>
        /// Each exception in the InnerException chain is written at Fatal level, with separator
        /// lines between them. A null ex throws.
        /// </summary>
        public void AddLogMessage(Exception ex)
        {
            _logger.Fatal("----------------------------------------");
            _logger.Fatal("Exception: ");
            _logger.Fatal("Exception HResult: " + ex.HResult.ToString());
            _logger.Fatal(ex);
            while (ex.InnerException != null)
            {
                _logger.Fatal("----------------------------------------");
                ex = ex.InnerException;
                _logger.Fatal("Inner Exception:");
                _logger.Fatal(ex);
            }
            _logger.Fatal("----------------------------------------");
        }

        public void AddLogMessage()
        {
            _unformattedLogger.Info(String.Empty);
        }

        public void BlankLine()
        {
            _unformattedLogger.Info(String.Empty);
        }

        /// <summary>
        /// These methods forward directly to the class logger. With the default Info minimum, Debug
        /// and Trace messages match no rule and are dropped.
        /// </summary>
        public void Fatal(String message)
        {
            _logger.Fatal(message);
        }
        public void Fatal(Exception ex)
        {
            _logger.Fatal(ex);
        }

        public void Error(String message)
        {
            _logger.Error(message);
        }
        public void Error(Exception ex)
        {
            _logger.Error(ex);
        }


        public void Warn(String message)
        {
            _logger.Warn(message);
        }
        public void Warn(Exception ex)
        {
            _logger.Warn(ex);
        }

        public void Info(String message)
        {
            _logger.Info(message);
        }

        public void Debug(String message)
        {
            _logger.Debug(message);
        }

        public void Trace(String message)
        {
            _logger.Trace(message);
        }

    }
}
