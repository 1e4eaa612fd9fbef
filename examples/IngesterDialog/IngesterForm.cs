// Example: the ingest dialog's panels on one form, ingesting through the Ingester into Media Center
// (the stand-in named by MC_STANDIN_LIBRARY here).
using System;
using System.Drawing;
using System.Windows.Forms;
using prirenix.Options;
using prirenix.Options.Controls;
using prirenix.Utilities;
using PriviTia;

namespace IngesterDialog
{
    /// <summary>
    /// Form that edits one saved Ingester through the mode panels, starts ingests from the two text
    /// boxes, and saves the settings when it closes.
    /// </summary>
    public class IngesterForm : Form
    {
        private readonly Ingester _ingester = new Ingester();
        private readonly IngesterOptions _ingesterOptions = new IngesterOptions();
        private readonly LoggerOptions _loggerOptions = new LoggerOptions();
        private readonly CheckBox _playlist = new CheckBox { Name = "checkBoxPlaylist", Text = "Source and new are playlists", AutoSize = true, Location = new Point(10, 370) };
        private readonly TextBox _source = new TextBox { Name = "textBoxSource", Location = new Point(120, 400), Width = 790 };
        private readonly TextBox _newFile = new TextBox { Name = "textBoxNew", Location = new Point(120, 430), Width = 790 };
        private readonly Button _run = new Button { Name = "buttonIngest", Text = "Ingest", Location = new Point(10, 460) };
        private readonly TextBox _log = new TextBox { Name = "textBoxLog", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Location = new Point(10, 495), Size = new Size(900, 200) };

        public IngesterForm()
        {
            Name = "IngesterForm";
            Text = "Ingester";
            ClientSize = new Size(920, 720);

            _loggerOptions.LoadLoggerSettings();
            _loggerOptions.SetupFileLogger();
            // Settings are loaded before the playlist box reads SourceType and before the panels
            // receive the Ingester, so both start from the saved values.
            _ingesterOptions.LoadIngesterSettings(_ingester);
            _playlist.Checked = _ingester.SourceType == Ingester.SourceTypes.Playlist;
            // The handler is attached after the initial Checked assignment, so setting the box
            // from the loaded value writes nothing back.
            _playlist.CheckedChanged += (sender, e) => _ingester.SourceType = _playlist.Checked ? Ingester.SourceTypes.Playlist : Ingester.SourceTypes.Single;

            Controls.Add(new panelIngesterMode { Location = new Point(10, 5), Ingester = _ingester });
            Controls.Add(new panelIngesterModeOptions { Location = new Point(10, 65), PanelTitleText = "Mode Options", Ingester = _ingester });
            Controls.Add(new panelLoggerOptions { Location = new Point(600, 65), Options = _loggerOptions });
            Controls.Add(new Label { Text = "Source:", Location = new Point(10, 403), AutoSize = true });
            Controls.Add(new Label { Text = "New file:", Location = new Point(10, 433), AutoSize = true });
            Controls.AddRange(new Control[] { _playlist, _source, _newFile, _run, _log });

            _run.Click += Run;
            Load += (sender, e) => SimpleLogger.Instance.ActivateSimpleLogBox(_log);
            FormClosing += (sender, e) =>
            {
                // Saving at closing keeps the panel edits, plus the source and new text of the
                // last run, which Run stores in _ingester.
                _ingesterOptions.SaveIngesterSettings();
                _loggerOptions.SaveLoggerSettings();
            };
        }

        /// <summary>
        /// Each run goes through its own copy of the Ingester, which ingests only once.
        /// </summary>
        private void Run(object sender, EventArgs e)
        {
            // The text goes into _ingester before copying, so the copy runs with it.
            _ingester.SourceString = _source.Text;
            _ingester.NewString = _newFile.Text;
            // The handlers below are attached to the copy, so they belong to this run only and
            // never build up on _ingester.
            Ingester run = _ingester.ShallowCopy();
            // ProgressPercentage is shown as an item count here: a value of 3 with ten sources
            // reads "item 3 of 10".
            run.ProgressChanged += (s, a) => SimpleLogger.Instance.AddLogMessage("Ingested item " + a.ProgressPercentage + " of " + run.Sources.Count);
            run.RunWorkerCompleted += (s, a) =>
            {
                SimpleLogger.Instance.AddLogMessage("Ingest finished: " + run.Status);
                _run.Enabled = true;
            };
            // Disabling the button before the start blocks a second click during a run; the
            // completion handler or the check below enables it again.
            _run.Enabled = false;
            run.IngestAsync();
            // An Unprocessed status straight after IngestAsync is taken as nothing to ingest, so
            // the button is re-enabled here instead of by the completion handler.
            if (run.Status == Ingester.Statuses.Unprocessed)
            {
                SimpleLogger.Instance.AddLogMessage("Nothing to ingest.");
                _run.Enabled = true;
            }
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on its UI thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new IngesterForm());
        }
    }
}
