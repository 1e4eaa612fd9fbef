// Example: a concrete ingesting processor whose output is the source saved by VideoReDo (the
// stand-in here) with a profile, the Auto Profile unless one is named.
//   mono VRDProcessor.exe <source file> [profile name]
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using PriviTia.IngestingProcessors;
using VRDnet;

namespace VRDProcessor
{
    /// <summary>
    /// Main sets Profile before RunProcessor, because both CreateOutput and DoWork read it.
    /// </summary>
    public class VRDSaveProcessor : IngestingProcessorProcessor
    {
        public VRD.Profile Profile { get; set; }

        /// <summary>
        /// The output lies beside the source, named "<source>-VRD" with the extension of the
        /// profile that will be used.
        /// </summary>
        protected override IIngestingProcessorOutput CreateOutput(FileInfo sourceFile)
        {
            // An auto profile is resolved for this source through FindAutoProfile; any other
            // profile is used as it is.
            VRD.Profile profile = Profile.AutoProfile ? VRD.FindAutoProfile(sourceFile.FullName) : Profile;
            if (profile == null)
            {
                // Without a profile there is no extension, so no output file name can be built.
                return null;
            }
            // For example, the source C:\tv\show.ts with profile extension mp4 gives show-VRD.mp4
            // in C:\tv.
            string name = Path.GetFileNameWithoutExtension(sourceFile.Name) + "-VRD." + profile.Extension;
            return IngestingProcessorOutput.Factory(sourceFile, new FileInfo(Path.Combine(sourceFile.DirectoryName, name)));
        }

        protected override void processorWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // e.Result carries the saved file to RunWorkerCompleted, which casts it to FileInfo.
            e.Result = VRD.SaveWithVRD(Output.SourceFile, Output.OutputFile.FullName, Profile, true);
            ((BackgroundWorker)sender).ReportProgress(100);
        }

        protected override void processorWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // When Error is set, reading e.Result would rethrow, so the result is only read in the
            // success branch. Completed is not set on failure.
            if (e.Error != null)
            {
                Console.Error.WriteLine("Save failed: " + e.Error.Message);
            }
            else
            {
                Output.OutputFile = (FileInfo)e.Result;
                Output.Completed = true;
            }
            // This is raised on both branches, so the caller waiting on ProcessorCompleted is
            // released either way.
            OnProcessorCompleted(Output);
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exit codes: 2 for bad usage or an unknown profile, 1 for a failed save, and 0 for
            // success with the output path printed.
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: VRDProcessor <source file> [profile name]");
                return 2;
            }
            VRD.AutoProfileEnabled = true;
            // Without a profile name, the profile at index 0 is used.
            var processor = new VRDSaveProcessor { Profile = args.Length > 1 ? VRD.FindProfile(args[1]) : VRD.FindProfile(0) };
            if (processor.Profile == null)
            {
                Console.Error.WriteLine("Profile not found: " + args[1]);
                return 2;
            }
            processor.Source = new IngestingProcessorSource { Filename = Path.GetFullPath(args[0]) };

            // Main blocks on this event until ProcessorCompleted fires. output is assigned before
            // Set, so it holds the result after Wait returns.
            var completed = new ManualResetEventSlim();
            IIngestingProcessorOutput output = null;
            processor.ProcessorCompleted += (sender, e) => { output = e.Output; completed.Set(); };
            processor.RunProcessor();
            completed.Wait();
            // QuitVRD runs whether or not the save succeeded.
            VRD.QuitVRD();
            if (!output.Completed)
            {
                return 1;
            }
            Console.WriteLine(output.OutputFile.FullName);
            return 0;
        }
    }
}
