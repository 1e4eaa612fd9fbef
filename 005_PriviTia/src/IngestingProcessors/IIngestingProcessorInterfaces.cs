using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace PriviTia.IngestingProcessors
{
    /// <summary>
    /// What a processor produced from a source file.
    /// </summary>
    public interface IIngestingProcessorOutput
    {
        bool Completed { get; set; }
        FileInfo SourceFile { get; }
        FileInfo OutputFile { get; set; }
        Dictionary<string, string> CompletionTags { get; set; }
    }

    /// <summary>
    /// The source file a processor works on.
    /// </summary>
    public interface IIngestingProcessorSource
    {
        string Filename { get; set; }
        FileInfo SourceFile { get; }
    }

    /// <summary>
    /// Turns a source file into a file for ingesting, on a background thread.
    /// </summary>
    public interface IIngestingProcessorProcessor
    {
        bool ProcessorReady { get; }
        bool Processing { get; }
        IIngestingProcessorSource Source { get; set; }
        bool SupportsCancellation { get; set; }

        void RunProcessor();
        void CancelProcessor();
        string ReportProcessorSettings();

        event ProgressChangedEventHandler ProgressChanged;
        event EventHandler ProcessorProcessing;
        event EventHandler<ProcessorCompletedEventArgs> ProcessorCompleted;
    }

    public class ProcessorCompletedEventArgs : EventArgs
    {
        public IIngestingProcessorOutput Output { get; set; }
    }
}
