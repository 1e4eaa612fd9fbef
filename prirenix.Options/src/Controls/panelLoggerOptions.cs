/*
 * Binds a WinForms panel of check boxes and a day counter to an ILoggerOptions in both directions.
 * Assigning Options pushes its values into the controls, decides which controls are enabled, and
 * subscribes to its PropertyChanged. From then on, user edits are written into the options and set
 * ConfigChanged, while changes made elsewhere are mirrored back into the controls. Every handler
 * first compares the control with the option and acts only on a difference, which keeps the two
 * directions from echoing each other.
 */
using System;
using System.Windows.Forms;
using prirenix.Utilities;
using prirenix.Options.Properties;

namespace prirenix.Options.Controls
{
    public partial class panelLoggerOptions : UserControl
    {
        private ILoggerOptions _options;

        public panelLoggerOptions()
        {
            InitializeComponent();
            // Kept disabled until ShowLoggerOptions runs with a non-null Options, which is the
            // only place that enables the panel.
            this.Enabled = false;
        }

        public ILoggerOptions Options
        {
            get { return _options; }
            set
            {
                // Detaching from the old object first means a replaced options object no longer
                // drives this panel; assigning null detaches and leaves the controls showing their
                // last values.
                if (_options != null)
                    _options.PropertyChanged -= Options_PropertyChanged;
                _options = value;
                ShowLoggerOptions();
            }
        }

        private void checkBoxSaveLog_CheckedChanged(object sender, EventArgs e)
        {
            if (Options.SaveLog != checkBoxSaveLog.Checked)
            {
                Options.SaveLog = checkBoxSaveLog.Checked;
                Options.ConfigChanged = true;

                // With LoggerOptions, clearing SaveLog also clears RotateLog and DeleteOldLogs, so
                // both branches re-read the controls from Options rather than assuming their
                // values.
                if (Options.SaveLog == true)
                {
                    checkBoxRotateLog.Enabled = true;
                    checkBoxRotateLog.Checked = Options.RotateLog;
                    checkBoxDeleteOldLogs.Checked = Options.DeleteOldLogs;
                    numericUpDownRotateLogDays.Value = Options.RotateLogDays;
                }
                else
                {
                    checkBoxRotateLog.Enabled = false;
                    checkBoxDeleteOldLogs.Enabled = false;
                    numericUpDownRotateLogDays.Enabled = false;
                    checkBoxRotateLog.Checked = Options.RotateLog;
                    checkBoxDeleteOldLogs.Checked = Options.DeleteOldLogs;
                    numericUpDownRotateLogDays.Value = Options.RotateLogDays;
                }
            }
        }

        private void checkBoxRotateLog_CheckedChanged(object sender, EventArgs e)
        {
            if (Options.RotateLog != checkBoxRotateLog.Checked)
            {
                Options.RotateLog = checkBoxRotateLog.Checked;
                Options.ConfigChanged = true;

                if (Options.RotateLog == true)
                {
                    checkBoxDeleteOldLogs.Enabled = true;
                }
                else
                {
                    checkBoxDeleteOldLogs.Enabled = false;
                    checkBoxDeleteOldLogs.Checked = Options.DeleteOldLogs;
                }
            }
        }

        private void checkBoxDeleteOldLogs_CheckedChanged(object sender, EventArgs e)
        {
            if (Options.DeleteOldLogs != checkBoxDeleteOldLogs.Checked)
            {
                Options.DeleteOldLogs = checkBoxDeleteOldLogs.Checked;
                Options.ConfigChanged = true;

                // The day counter is editable only when all three flags hold; the value is re-read
                // afterwards because setting DeleteOldLogs on LoggerOptions can change
                // RotateLogDays, for example from 0 to 7.
                if (Options.SaveLog == true && Options.RotateLog == true && Options.DeleteOldLogs)
                {
                    numericUpDownRotateLogDays.Enabled = true;
                    labelDeleteOldLogs.Enabled = true;
                }
                else
                {
                    numericUpDownRotateLogDays.Enabled = false;
                    labelDeleteOldLogs.Enabled = false;
                }

                numericUpDownRotateLogDays.Value = Options.RotateLogDays;
            }
        }

        /// <summary>
        /// NumericUpDown's default minimum of 0 and the designer maximum of 257 keep the
        /// decimal-to-uint casts below in range.
        /// </summary>
        private void numericUpDownRotateLogDays_ValueChanged(object sender, EventArgs e)
        {
            if (Options.RotateLogDays != numericUpDownRotateLogDays.Value)
            {
                // Zero also unchecks DeleteOldLogs, whose handler runs at once and re-reads the
                // counter from Options before the value is read for storing.
                if (numericUpDownRotateLogDays.Value == 0)
                {
                    checkBoxDeleteOldLogs.Checked = false;
                    Options.RotateLogDays = (uint)numericUpDownRotateLogDays.Value;
                }
                else
                {
                    Options.RotateLogDays = (uint)numericUpDownRotateLogDays.Value;
                }
                Options.ConfigChanged = true;
            }
        }

        public void ShowLoggerOptions()
        {
            if (Options != null)
            {
                // Writing the controls fires their changed handlers, which find the option already
                // equal and do nothing.
                checkBoxSaveLog.Checked = Options.SaveLog;
                checkBoxRotateLog.Checked = Options.RotateLog;
                checkBoxDeleteOldLogs.Checked = Options.DeleteOldLogs;
                numericUpDownRotateLogDays.Value = Options.RotateLogDays;

                if (Options.SaveLog == true)
                {
                    checkBoxRotateLog.Enabled = true;
                    if (Options.RotateLog)
                        checkBoxDeleteOldLogs.Enabled = true;
                    else
                        checkBoxDeleteOldLogs.Enabled = false;
                }
                else
                {
                    checkBoxRotateLog.Enabled = false;
                    checkBoxDeleteOldLogs.Enabled = false;
                }

                // Here the counter depends only on SaveLog and DeleteOldLogs, while RotateLog
                // gates the DeleteOldLogs box above.
                if (Options.SaveLog == true && Options.DeleteOldLogs == true)
                {
                    numericUpDownRotateLogDays.Enabled = true;
                    labelDeleteOldLogs.Enabled = true;
                }
                else
                {
                    numericUpDownRotateLogDays.Enabled = false;
                    labelDeleteOldLogs.Enabled = false;
                }

                // Removing before adding keeps a single subscription even when this method runs
                // more than once for the same object.
                Options.PropertyChanged -= Options_PropertyChanged;
                Options.PropertyChanged += Options_PropertyChanged;
                Enabled = true;
            }
        }

        private void Options_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Names come from SetOptionsProperty's caller member, and unlisted names such as
            // ConfigChanged and LogFilename are ignored. Setting a control here fires its handler,
            // which finds the values equal, so changes that did not start in the panel do not set
            // ConfigChanged.
            switch (e.PropertyName)
            {
                case "SaveLog":
                    if (checkBoxSaveLog.Checked != Options.SaveLog)
                        checkBoxSaveLog.Checked = Options.SaveLog;
                    break;
                case "RotateLog":
                    if (checkBoxRotateLog.Checked != Options.RotateLog)
                        checkBoxRotateLog.Checked = Options.RotateLog;
                    break;
                case "DeleteOldLogs":
                    if (checkBoxDeleteOldLogs.Checked != Options.DeleteOldLogs)
                        checkBoxDeleteOldLogs.Checked = Options.DeleteOldLogs;
                    break;
                case "RotateLogDays":
                    if (numericUpDownRotateLogDays.Value != Options.RotateLogDays)
                        numericUpDownRotateLogDays.Value = Options.RotateLogDays;
                    break;
            }
        }
    } 
}
