using System;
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
    }

    public class ProcessorCompletedEventArgs : EventArgs
    {
        public IIngestingProcessorOutput Output { get; set; }
    }
}
