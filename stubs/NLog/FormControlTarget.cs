// Stand-in for NLog's FormControlTarget, which no served package holds for NLog 4.7: an NLog
// target that writes each rendered message into the named control of the named open form.
using System;
using System.Windows.Forms;
using NLog.Targets;

namespace NLog.Targets
{
    [Target("FormControl")]
    public sealed class FormControlTarget : TargetWithLayout
    {
        public string ControlName { get; set; }

        public string FormName { get; set; }

        /// <summary>
        /// Adds to the control's text when true, replaces it when false.
        /// </summary>
        public bool Append { get; set; }

        protected override void Write(LogEventInfo logEvent)
        {
            string message = Layout.Render(logEvent);
            Form form = Application.OpenForms[FormName];
            if (form == null || form.IsDisposed)
            {
                return;
            }
            Control[] found = form.Controls.Find(ControlName, true);
            if (found.Length == 0)
            {
                return;
            }
            Control control = found[0];
            Action write = () => control.Text = Append ? control.Text + message : message;
            if (control.InvokeRequired)
            {
                control.BeginInvoke(write);
            }
            else
            {
                write();
            }
        }
    }
}
