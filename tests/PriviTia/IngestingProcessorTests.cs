/*
 * Tests the IngestingProcessors types through CopyProcessor, a subclass whose background work
 * reports progress in Steps increments and then copies the source to a ".out" file. A test assigns
 * an IngestingProcessorSource with a filename and checks ProcessorReady. It then calls
 * RunProcessor and waits on ProcessorCompleted. CopyProcessor raises that event from the worker's
 * completion handler, passing the output or null when the run was cancelled. Gate lets a test hold
 * the worker before its first progress report.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using PriviTia.IngestingProcessors;
using Xunit;

namespace prirenix.Tests.PriviTia
{
    public class IngestingProcessorTests
    {
        /// <summary>
        /// The caller's concrete processor: copies the source to the output in steps.
        /// </summary>
        private class CopyProcessor : IngestingProcessorProcessor
        {
            /// <summary>
            /// Number of progress steps. With 3, integer division reports 33, 66 and then 100.
            /// </summary>
            public int Steps = 3;
            /// <summary>
            /// Starts signalled so the worker runs freely. A test can Reset it to pause the worker
            /// at the top of the loop and Set it to release the worker.
            /// </summary>
            public ManualResetEventSlim Gate = new ManualResetEventSlim(true);

            protected override IIngestingProcessorOutput CreateOutput(FileInfo sourceFile)
            {
                return IngestingProcessorOutput.Factory(sourceFile, ".out");
            }

            protected override void processorWorker_DoWork(object sender, DoWorkEventArgs e)
            {
                var worker = (BackgroundWorker)sender;
                for (int i = 1; i <= Steps; i++)
                {
                    // Cancellation is checked only after the gate opens. A cancel requested while
                    // the worker is paused is therefore seen on the first pass, before any file is
                    // copied.
                    Gate.Wait();
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    worker.ReportProgress(i * 100 / Steps);
                }
                File.Copy(Output.SourceFile.FullName, Output.OutputFile.FullName, true);
                Output.Completed = true;
            }

            protected override void processorWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                // A cancelled run reports null, and the tests' completion handlers use that to
                // tell a cancel from a success.
                OnProcessorCompleted(e.Cancelled ? null : Output);
            }
        }

        private readonly DirectoryInfo _folder = TestSupport.NewTempDirectory();

        [Fact]
        public void SourceValidatesItsFile()
        {
            var errors = new List<string>();
            var source = new IngestingProcessorSource();
            source.ValidationError += (sender, e) => errors.Add(e.Message);
            source.ValidationErrorCleared += (sender, e) => errors.Add("cleared " + e.Name);
            // The expected sequence is an error for the empty name, an error for the missing file,
            // then a cleared event named ValidateSourceFilename once an existing file is set.
            source.Filename = "";
            source.Filename = Path.Combine(_folder.FullName, "missing.ts");
            string existing = Path.Combine(_folder.FullName, "show.ts");
            File.WriteAllText(existing, "x");
            source.Filename = existing;
            Assert.Equal(new[] { "No --source file provided to process.", "The --source file does not exist on disk.", "cleared ValidateSourceFilename" }, errors);
            Assert.Equal(existing, source.SourceFile.FullName);

            // Factory gives a single dot whether the extension is passed as "mkv" or ".out",
            // placing show.mkv beside the source.
            Assert.Equal(Path.Combine(_folder.FullName, "show.mkv"), IngestingProcessorOutput.Factory(new FileInfo(existing), "mkv").OutputFile.FullName);
        }

        [Fact]
        public void ProcessorRunsWhenReadyAndReportsItsOutput()
        {
            var processor = new CopyProcessor();
            Assert.False(processor.ProcessorReady);
            // Running with no Source assigned throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => processor.RunProcessor());
            processor.Source = new IngestingProcessorSource { Filename = Path.Combine(_folder.FullName, "missing.ts") };
            Assert.False(processor.ProcessorReady);

            string existing = Path.Combine(_folder.FullName, "show.ts");
            File.WriteAllText(existing, "content");
            processor.Source.Filename = existing;
            Assert.True(processor.ProcessorReady);

            var seen = new List<string>();
            var progress = new List<int>();
            IIngestingProcessorOutput output = null;
            var done = new ManualResetEventSlim();
            processor.ProcessorProcessing += (sender, e) => seen.Add("processing");
            // Progress may be raised off the test thread, so the list is locked.
            processor.ProgressChanged += (sender, e) => { lock (progress) progress.Add(e.ProgressPercentage); };
            processor.ProcessorCompleted += (sender, e) => { output = e.Output; done.Set(); };
            processor.RunProcessor();
            // Completion arrives from the background worker, so the test waits on an event with a
            // ten-second limit before asserting.
            Assert.True(done.Wait(10000));
            Assert.Equal(new[] { "processing" }, seen);
            Assert.Contains(100, progress);
            Assert.True(output.Completed);
            Assert.Equal("content", File.ReadAllText(Path.Combine(_folder.FullName, "show.out")));
        }

        [Fact]
        public void CancelStopsTheProcessorOrThrowsWhenUnsupported()
        {
            string existing = Path.Combine(_folder.FullName, "cancel.ts");
            File.WriteAllText(existing, "x");
            var processor = new CopyProcessor { Source = new IngestingProcessorSource { Filename = existing } };
            processor.Gate.Reset();
            var done = new ManualResetEventSlim();
            bool completed = false;
            processor.ProcessorCompleted += (sender, e) => { completed = e.Output != null; done.Set(); };
            processor.RunProcessor();
            // The paused worker keeps Processing true while the cancel is requested. Releasing the
            // gate afterwards lets it see the pending cancel, so no output file appears.
            Assert.True(processor.Processing);
            processor.CancelProcessor();
            processor.Gate.Set();
            Assert.True(done.Wait(10000));
            Assert.False(completed);
            Assert.False(File.Exists(Path.Combine(_folder.FullName, "cancel.out")));

            // With SupportsCancellation off, CancelProcessor throws instead of quietly doing
            // nothing.
            processor.SupportsCancellation = false;
            Assert.Throws<InvalidOperationException>(() => processor.CancelProcessor());
        }
    }
}
