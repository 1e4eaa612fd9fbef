using NLog;
using NLog.Targets;
using NLog.Config;

namespace prirenix.Utilities
{
    /// <summary>
    /// Routes every logger, at the chosen minimum level and above, to the console with the bare
    /// message layout, by adding a target and rule to the shared SimpleLogger configuration.
    /// </summary>
    public class SimpleConsoleLogger : ISimpleLogTarget
    {

        public bool LoggerActivated { get; private set; }

        /// <summary>
        /// Static, so all instances share one lock and activation of separate instances is
        /// serialized against each other.
        /// </summary>
        protected static readonly object threadLocker = new object(); // used for thread lock

        private ColoredConsoleTarget _unformattedTarget;

        public void ActivateLogger()
        {
            // Info is the default floor, so Debug and Trace messages are dropped unless a lower
            // level is passed.
            ActivateLogger(LogLevel.Info);
        }

        public void ActivateLogger(LogLevel minLevel)
        {
            if (!this.LoggerActivated) // threads could be waiting to enter lock, don't allow them to rerun this
            {
                lock (threadLocker)
                {
                    if (!this.LoggerActivated) // another thread could already be done, don't allow them to rerun this
                    {

                        // create log target
                        this._unformattedTarget = new ColoredConsoleTarget
                        {
                            Name = "unformattedConsoleTarget",
                            Layout = "${message}"
                        };

                        // define log target
                        SimpleLogger.Instance.Configuration.AddTarget("unformattedConsoleTarget", this._unformattedTarget);

                        // define new rule
                        var rule1 = new LoggingRule("*", minLevel, this._unformattedTarget);

                        // add new rule
                        SimpleLogger.Instance.Configuration.LoggingRules.Add(rule1);

                        // activate new configuration
                        SimpleLogger.Instance.ActivateConfiguration();

                        // Set only after the configuration is activated, so a thread passing the
                        // outer check never sees a half-built target.
                        this.LoggerActivated = true;
                    }
                }
            }
        }

        public void DeactivateLogger()
        {
            if (this.LoggerActivated)
            {
                lock (threadLocker)
                {

                    if (this.LoggerActivated) // another thread could already be done, don't allow them to rerun this
                    {
                        // remove all targets from all logger objects
                        foreach (LoggingRule loggingRule in SimpleLogger.Instance.Configuration.LoggingRules)
                        {
                            // Only detaches the target from rules; the rule and target stay
                            // registered in the configuration.
                            loggingRule.Targets.Remove(this._unformattedTarget);
                        }
                    }
                    LogManager.ReconfigExistingLoggers();
                    // Reset even when the inner check failed, which leaves the flag false either
                    // way.
                    this.LoggerActivated = false;
                }
            }
        }

    }
}
