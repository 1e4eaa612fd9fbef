using NLog;
using NLog.Config;
using NLog.Targets;
using System;
using System.Windows.Forms;

namespace prirenix.Utilities
{
    /// <summary>
    /// Sends log output to a Windows Forms control, with each message followed by a newline and
    /// appended.
    /// </summary>
    internal class SimpleFormControlLogger : ISimpleLogTarget
    {

        public bool LoggerActivated { get; private set; }

        protected static readonly object threadLocker = new object(); // used for thread lock

        private FormControlTarget _controlTarget;
        private Control _control;

        /// <summary>
        /// A null control is refused here rather than failing later at activation.
        /// </summary>
        public SimpleFormControlLogger(Control control)
        {
            if (control != null)
            {
                this._control = control;
            }
            else
            {
                throw new ArgumentNullException("control");
            }
        }

        public void ActivateLogger()
        {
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
                        this._controlTarget = new FormControlTarget
                        {
                            Name = this._control.FindForm().Name + "." + this._control.Name,
                            Append = true,
                            ControlName = this._control.Name,
                            FormName = this._control.FindForm().Name,
                            Layout = "${message}${newline}"
                        };

                        // define log target
                        SimpleLogger.Instance.Configuration.AddTarget(this._controlTarget.Name, this._controlTarget);

                        // define new rule
                        var rule1 = new LoggingRule("*", minLevel, this._controlTarget);

                        // add new rule
                        SimpleLogger.Instance.Configuration.LoggingRules.Add(rule1);

                        // activate new configuration
                        SimpleLogger.Instance.ActivateConfiguration();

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
                            loggingRule.Targets.Remove(this._controlTarget);
                        }
                    }
                    LogManager.ReconfigExistingLoggers();
                    this.LoggerActivated = false;
                }
            }
        }

    }
}
