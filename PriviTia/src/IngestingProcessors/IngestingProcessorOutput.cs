/*
 * Holds the result of processing one source file: the source, the file the output goes to, a
 * completion flag and tags. The constructor is protected, so instances come only from the two
 * Factory methods or from subclasses. Both factories leave Completed false and CompletionTags null
 * until the caller sets them.
 */
using System.Collections.Generic;
using System.IO;
using prirenix.Utilities;

namespace PriviTia.IngestingProcessors
{
    public class IngestingProcessorOutput : IIngestingProcessorOutput
    {
        protected IngestingProcessorOutput() { }

        public bool Completed { get; set; }
        public FileInfo SourceFile { get; protected set; }
        public FileInfo OutputFile { get; set; }
        public Dictionary<string, string> CompletionTags { get; set; }

        public static IngestingProcessorOutput Factory(FileInfo sourceFile, string newExtension)
        {
            return new IngestingProcessorOutput
            {
                SourceFile = sourceFile,
                OutputFile = sourceFile.ExtensionChanger(newExtension)
            };
        }

        public static IngestingProcessorOutput Factory(FileInfo sourceFile, FileInfo outputFile)
        {
            return new IngestingProcessorOutput
            {
                SourceFile = sourceFile,
                OutputFile = outputFile
            };
        }

    }
}
