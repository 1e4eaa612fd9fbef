/*
 * Checks the SimpleLogger front end and its targets by routing messages to a real log file, the
 * console or a text box and reading them back, plus the file logger's naming and rotation rules,
 * WorkingDirectory and small string helpers. SimpleLogger.Instance is shared by all tests, so each
 * LoggingTests instance resets logging first, and each test deactivates every target it activates.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using prirenix.Utilities;
using Xunit;

namespace prirenix.Tests.Utilities
{
    public class LoggingTests
    {
        public LoggingTests()
        {
            TestSupport.ResetLogging();
        }

        [Fact]
        public void SimpleLoggerSplitsLinesAndStopsWhenDeactivated()
        {
            var dir = TestSupport.NewTempDirectory();
            var fileLogger = TestSupport.ActivateFileLogger(dir);
            var log = SimpleLogger.Instance;

            // A message with a line break is expected to become two lines, each with its own
            // timestamp and level.
            log.AddLogMessage("first" + Environment.NewLine + "second");
            // Blank and whitespace-only messages are expected to come out bare: the third and
            // fourth log lines hold an empty string and three spaces with no prefix.
            log.AddLogMessage(Environment.NewLine + Environment.NewLine);
            log.AddLogMessage("   ");
            // Three nested exceptions are expected to log all three messages and one Inner
            // Exception heading for each of the two inner ones.
            log.AddLogMessage(new InvalidOperationException("outer", new ArgumentException("middle", new FormatException("inner"))));
            // Splitting on \n and trimming \r copes with CRLF endings.
            string[] lines = File.Exists(fileLogger.LogFile.FullName) ? TestSupport.ReadShared(fileLogger.LogFile).Split('\n').Select(l => l.TrimEnd('\r')).ToArray() : new string[0];

            Assert.Matches(@"^\d{4}-\d\d-\d\d \S+ INFO first$", lines[0]);
            Assert.Matches(@" INFO second$", lines[1]);
            Assert.Equal("", lines[2]);
            Assert.Equal("   ", lines[3]);
            string text = string.Join("\n", lines);
            Assert.Contains("outer", text);
            Assert.Contains("middle", text);
            Assert.Contains("inner", text);
            Assert.Equal(2, lines.Count(l => l.EndsWith("Inner Exception:")));

            log.DeactivateLogging();
            log.Info("after deactivation");
            Assert.DoesNotContain("after deactivation", TestSupport.ReadShared(fileLogger.LogFile));
            fileLogger.DeactivateLogger();
        }

        [Fact]
        public void ConsoleLoggerWritesInfoAndAboveUntilDeactivated()
        {
            var original = Console.Out;
            var writer = new StringWriter();
            // Console.Out is swapped for a StringWriter and restored in finally, so a throwing
            // call cannot leave later tests writing into it.
            Console.SetOut(writer);
            try
            {
                var console = new SimpleConsoleLogger();
                console.ActivateLogger();
                SimpleLogger.Instance.Info("shown message");
                // Debug is below the console logger's Info threshold and should not appear.
                SimpleLogger.Instance.Debug("debug message");
                console.DeactivateLogger();
                SimpleLogger.Instance.Info("hidden message");
            }
            finally
            {
                Console.SetOut(original);
            }
            string output = writer.ToString();
            Assert.Contains("shown message", output);
            Assert.DoesNotContain("debug message", output);
            Assert.DoesNotContain("hidden message", output);
        }

        [Fact]
        public void FileLoggerNamesFileAndRemovesOldRotatedLogs()
        {
            var dir = TestSupport.NewTempDirectory();
            var plain = new SimpleFileLogger(new WorkingDirectory { Info = dir });
            Assert.Equal(Path.Combine(dir.FullName, TestSupport.EntryName + "-Log.txt"), plain.LogFile.FullName);

            string old = Path.Combine(dir.FullName, TestSupport.EntryName + "-Log-20000101.txt");
            string recent = Path.Combine(dir.FullName, TestSupport.EntryName + "-Log-20000102.txt");
            string fixedName = Path.Combine(dir.FullName, TestSupport.EntryName + "-Log.txt");
            foreach (var path in new[] { old, recent, fixedName })
            {
                File.WriteAllText(path, "x");
            }
            // The old dated file and the undated name are aged eight days, the recent dated file
            // six; cleanup is expected to remove only the old dated file, keeping both the recent
            // one and the undated name.
            foreach (var path in new[] { old, fixedName })
            {
                File.SetCreationTime(path, DateTime.Now.AddDays(-8));
                File.SetLastWriteTime(path, DateTime.Now.AddDays(-8));
            }
            File.SetLastWriteTime(recent, DateTime.Now.AddDays(-6));

            var rotating = new SimpleFileLogger(new WorkingDirectory { Info = dir }) { RotateLog = true, DeleteOldLogs = true, RotateLogDays = 0 };
            // With RotateLog set the file name carries today's date as yyyyMMdd.
            Assert.Equal(TestSupport.EntryName + "-Log-" + DateTime.Now.ToString("yyyyMMdd") + ".txt", rotating.FileName);
            rotating.ActivateLogger();
            SimpleLogger.Instance.Info("rotated entry");
            rotating.DeactivateLogger();

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
            Assert.True(File.Exists(fixedName));
            Assert.Contains("rotated entry", TestSupport.ReadShared(rotating.LogFile));
        }

        [Fact]
        public void FileLoggerSettingsFollowsNamingRules()
        {
            var dir = TestSupport.NewTempDirectory();
            var settings = new FileLoggerSettings();
            Assert.Equal(TestSupport.EntryName + "-Log.txt", settings.FileName);
            // Setting a full path keeps only the file name and moves LogDirectory to that path's
            // folder.
            settings.FileName = Path.Combine(dir.FullName, "custom.txt");
            Assert.Equal("custom.txt", settings.FileName);
            Assert.Equal(dir.FullName, settings.LogDirectory.FullName);
            // Turning on rotation switches FileName to the dated form, replacing custom.txt.
            settings.RotateLog = true;
            Assert.StartsWith(TestSupport.EntryName + "-Log-", settings.FileName);
            // A folder path is rejected as a file name, both here and on SimpleFileLogger.
            Assert.Throws<ArgumentException>(() => settings.FileName = dir.FullName);
            Assert.Throws<ArgumentException>(() => new SimpleFileLogger().FileName = dir.FullName);
        }

        [Fact]
        public void SimpleLogBoxShowsMessagesOnAnOpenForm()
        {
            using (var form = new Form { Name = "logForm" })
            {
                var group = new GroupBox { Name = "logGroup" };
                var box = new TextBox { Name = "logBox", Multiline = true };
                group.Controls.Add(box);
                form.Controls.Add(group);
                form.Show();
                var target = SimpleLogger.Instance.ActivateSimpleLogBox(box);
                SimpleLogger.Instance.Info("to the box");
                // DoEvents processes pending window messages before the box is read.
                Application.DoEvents();
                target.DeactivateLogger();
                SimpleLogger.Instance.Info("after deactivation");
                Application.DoEvents();
                Assert.Contains("to the box", box.Text);
                Assert.DoesNotContain("after deactivation", box.Text);
            }
        }
    }

    public class WorkingDirectoryAndStringTests
    {
        [Fact]
        public void WorkingDirectoryBuildsDefaultFolderWithExe()
        {
            // With WorkingWithExe the path gains a subfolder named after the entry assembly under
            // CommonApplicationData, and that folder is expected to exist once Info is read.
            var working = new WorkingDirectory { TopLevelWorkingFolderName = "prirenix-test", WorkingWithExe = true };
            string expected = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "prirenix-test", TestSupport.EntryName);
            Assert.Equal(expected, working.Info.FullName);
            Assert.True(working.Info.Exists);
        }

        [Fact]
        public void ExtensionValidation()
        {
            // Extensions pass with or without a leading dot; an empty one fails when the second
            // argument is false but passes by default, while a bare dot, an inner dot or a slash
            // fails.
            Assert.True(StringUtilities.IsValidFileExtension("mkv", false));
            Assert.True(StringUtilities.IsValidFileExtension(".ts", false));
            Assert.False(StringUtilities.IsValidFileExtension("", false));
            Assert.True(StringUtilities.IsValidFileExtension(""));
            Assert.False(StringUtilities.IsValidFileExtension("a.b"));
            Assert.False(StringUtilities.IsValidFileExtension("."));
            Assert.False(StringUtilities.IsValidFileExtension("a/b"));
            // Left clamps to the string's length instead of throwing.
            Assert.Equal("ab", StringUtilities.Left("abc", 2));
            Assert.Equal("abc", StringUtilities.Left("abc", 5));
            Assert.Equal("ts", FilesystemUtilities.FileExtensionWithoutDot(".ts"));
        }
    }
}
