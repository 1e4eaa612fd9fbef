/*
 * Tests for the logger and auto-run option classes, the combined StockGlobalOptions and the logger
 * options panel. They write to and reload the real Settings.Default store, which every test here
 * shares. The LoggerOptions tests pin down the rules its setters keep between linked options:
 * turning saving off clears rotation and deletion, a fixed file name and rotation exclude each
 * other, deletion needs rotation, zero days become 7, and loading caps stored days at 257. The
 * panel test checks that those rules reach the checkboxes in both directions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using prirenix.Options;
using prirenix.Options.Controls;
using prirenix.Utilities;
using Xunit;
using Settings = prirenix.Options.Properties.Settings;

namespace prirenix.Tests.Options
{
    public class LoggerOptionsTests
    {
        [Fact]
        public void LinkedSettersKeepTheRules()
        {
            var options = new LoggerOptions { RotateLog = true, DeleteOldLogs = true };
            // Turning saving off clears both rotation and old-log deletion.
            options.SaveLog = false;
            Assert.False(options.RotateLog);
            Assert.False(options.DeleteOldLogs);

            options.RotateLog = true;
            // A fixed file name switches rotation off, and switching rotation back on empties the
            // name.
            options.LogFilename = "fixed.txt";
            Assert.False(options.RotateLog);
            options.RotateLog = true;
            Assert.Equal(string.Empty, options.LogFilename);

            options.RotateLog = false;
            // Deletion needs rotation, so turning it on turns rotation back on.
            options.DeleteOldLogs = true;
            Assert.True(options.RotateLog);
            // Zero days is replaced by 7 and also switches deletion off.
            options.RotateLogDays = 0;
            Assert.Equal(7u, options.RotateLogDays);
            Assert.False(options.DeleteOldLogs);
        }

        [Fact]
        public void LoadCapsStoredDaysAndSaveStores()
        {
            Settings.Default.SaveLog = true;
            Settings.Default.LogFilename = "";
            Settings.Default.RotateLog = true;
            Settings.Default.DeleteOldLogs = true;
            // 400 is over the cap: loading gives 257 and writes 257 back to the store as well.
            Settings.Default.RotateLogDays = 400;
            var options = new LoggerOptions();
            options.LoadLoggerSettings();
            Assert.True(options.RotateLog);
            Assert.True(options.DeleteOldLogs);
            Assert.Equal(257u, options.RotateLogDays);
            Assert.Equal(257u, Settings.Default.RotateLogDays);

            options.RotateLogDays = 30;
            // Through the linked setter this also clears RotateLog, so false is what gets saved
            // for it.
            options.SaveLog = false;
            options.SaveLoggerSettings();
            // Reload rereads the persisted settings, so the asserts see what SaveLoggerSettings
            // stored rather than values held in memory.
            Settings.Default.Reload();
            Assert.False(Settings.Default.SaveLog);
            Assert.False(Settings.Default.RotateLog);
            Assert.Equal(30u, Settings.Default.RotateLogDays);
        }

        [Fact]
        public void SetupFileLoggerWritesUnderPrirenixFolder()
        {
            TestSupport.ResetLogging();
            // Saving with rotation and no file name puts the log under
            // CommonApplicationData\prirenix, with the 9 days passed on to the logger.
            var options = new LoggerOptions { SaveLog = true, RotateLog = true, RotateLogDays = 9 };
            options.SetupFileLogger();
            var fileLogger = Assert.IsType<SimpleFileLogger>(options.LogFileInstance);
            SimpleLogger.Instance.Info("options file logger entry");
            fileLogger.DeactivateLogger();

            Assert.True(fileLogger.RotateLog);
            Assert.Equal(9u, fileLogger.RotateLogDays);
            string expected = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "prirenix");
            Assert.Equal(expected, fileLogger.LogDirectory.FullName);
            Assert.Contains("options file logger entry", TestSupport.ReadShared(fileLogger.LogFile));

            string chosen = Path.Combine(TestSupport.NewTempDirectory().FullName, "chosen.txt");
            // A fixed name without rotation writes to exactly that path.
            var named = new LoggerOptions { SaveLog = true, LogFilename = chosen };
            named.SetupFileLogger();
            SimpleLogger.Instance.Info("named file entry");
            named.LogFileInstance.DeactivateLogger();
            Assert.Contains("named file entry", TestSupport.ReadShared(new FileInfo(chosen)));

            // With saving off no file logger is made at all.
            var off = new LoggerOptions { SaveLog = false };
            off.SetupFileLogger();
            Assert.Null(off.LogFileInstance);
        }
    }

    public class GlobalOptionsTests
    {
        [Fact]
        public void AutoRunLoadRepairsAndSaveStores()
        {
            // A stored 2 loads as Never.
            Settings.Default.ShowProgress = 2;
            Settings.Default.AutoExit = true;
            var options = new AutoRunOptions();
            options.LoadAutoRunSettings();
            Assert.Equal(AutoRunOptions.ShowProgressStyles.Never, options.ShowProgress);
            Assert.True(options.AutoExit);

            // 9 is out of range: it loads as Never and the store is repaired to 2, the value Never
            // is kept as.
            Settings.Default.ShowProgress = 9;
            options.LoadAutoRunSettings();
            Assert.Equal(AutoRunOptions.ShowProgressStyles.Never, options.ShowProgress);
            Assert.Equal(2, Settings.Default.ShowProgress);

            options.ShowProgress = AutoRunOptions.ShowProgressStyles.IfErrorsOccur;
            options.AutoExit = false;
            options.SaveAutoRunSettings();
            Settings.Default.Reload();
            Assert.Equal(1, Settings.Default.ShowProgress);
            Assert.False(Settings.Default.AutoExit);
        }

        [Fact]
        public void StockGlobalOptionsForwardsAndRaisesGroupNotices()
        {
            var global = new StockGlobalOptions();
            var names = new List<string>();
            // Every notice must name the combined object as its sender.
            global.PropertyChanged += (sender, e) => { Assert.Same(global, sender); names.Add(e.PropertyName); };

            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "prirenix"), global.WorkDirectory.Info.FullName);
            global.DeleteOldLogs = true;
            global.AutoExit = true;
            Assert.True(global.RotateLog);
            Assert.True(global.AutoExit);
            // The exact sequence is checked, so any notice added, dropped or reordered by the
            // linked log setters fails the test.
            Assert.Equal(new[] { "WorkDirectory", "DeleteOldLogs", "RotateLog", "LogFilename", "RotateLogDays", "AutoExit" }, names.ToArray());
        }
    }

    public class PanelLoggerOptionsTests
    {
        [Fact]
        public void PanelShowsAndWritesOptions()
        {
            var options = new LoggerOptions { SaveLog = true, RotateLog = false };
            using (var form = new Form())
            {
                var panel = new panelLoggerOptions();
                form.Controls.Add(panel);
                form.Show();
                // The panel stays disabled until Options is set.
                Assert.False(panel.Enabled);
                panel.Options = options;
                var saveLog = (CheckBox)panel.Controls.Find("checkBoxSaveLog", true)[0];
                var rotate = (CheckBox)panel.Controls.Find("checkBoxRotateLog", true)[0];
                var delete = (CheckBox)panel.Controls.Find("checkBoxDeleteOldLogs", true)[0];
                var days = (NumericUpDown)panel.Controls.Find("numericUpDownRotateLogDays", true)[0];

                Assert.True(panel.Enabled);
                Assert.True(saveLog.Checked);
                // With saving on and rotation off, only the rotation box is usable; deletion and
                // days wait for rotation.
                Assert.True(rotate.Enabled);
                Assert.False(delete.Enabled);
                Assert.False(days.Enabled);

                // Checking a box writes to the options at once and marks the configuration
                // changed.
                rotate.Checked = true;
                Assert.True(options.RotateLog);
                Assert.True(options.ConfigChanged);
                Assert.True(delete.Enabled);
                delete.Checked = true;
                Assert.True(options.DeleteOldLogs);
                Assert.True(days.Enabled);
                Assert.Equal(7m, days.Value);
                days.Value = 12;
                Assert.Equal(12u, options.RotateLogDays);

                // Unchecking saving clears both dependent boxes and disables rotation, following
                // the options' own rules.
                saveLog.Checked = false;
                Assert.False(options.SaveLog);
                Assert.False(rotate.Checked);
                Assert.False(delete.Checked);
                Assert.False(rotate.Enabled);

                // Changes made on the options object are pushed back into the controls.
                options.SaveLog = true;
                options.RotateLogDays = 20;
                Assert.True(saveLog.Checked);
                Assert.Equal(20m, days.Value);
            }
        }
    }
}
