/*
 * Exercises the static VRD facade: connection in silent and interactive modes, installation
 * detection, profile lookup with and without the auto profile, QSF saves, profile-based saves,
 * output and project name checks, ad scans and file validation. The constructor registers the
 * uninstall key, quits any instance left by an earlier test and resets the static settings the
 * tests change, including the profile list. Media writes small files from the two byte arrays into
 * this test's own folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using VRDnet;
using Xunit;

namespace prirenix.Tests.VRDnet
{
    /// <summary>
    /// VRD on the VideoReDo stand-in, registered as its installer would register it.
    /// </summary>
    public class VRDTests
    {
        /// <summary>
        /// Install writes a DisplayName under this key in the current user's hive; IsVRDInstalled
        /// is expected to report false once the key is deleted.
        /// </summary>
        private const string UninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\VideoReDo TVSuite";
        private readonly DirectoryInfo _folder = TestSupport.NewTempDirectory();
        /// <summary>
        /// Media writes these as file content; the tests expect Mpeg2 and H264 to be told apart, as
        /// the auto profile picks .mpg for one and .mp4 for the other.
        /// </summary>
        private static readonly byte[] Mpeg2 = { 0, 0, 1, 0xBA, 0x44, 0, 0, 1, 0xB3, 0x16, 0x00 };
        private static readonly byte[] H264 = { 0, 0, 0, 1, 0x09, 0xF0, 0, 0, 0, 1, 0x67, 0x64, 0x00 };

        public VRDTests()
        {
            TestSupport.ResetLogging();
            Install();
            VRD.QuitVRD();
            VRD.InteractiveInstance = false;
            VRD.AutoProfileEnabled = false;
            VRD.AutoProfileH264Type = VRD.AutoProfileH264Types.MP4;
            VRD.ConnectionTimeout = 5000;
            // _profiles is private, so reflection clears it; the next read of Profiles then
            // rebuilds the list under the current AutoProfileEnabled.
            typeof(VRD).GetField("_profiles", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        private static void Install()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(UninstallKey))
            {
                key.SetValue("DisplayName", "VideoReDo TVSuite V5");
            }
        }

        private string Media(string name, byte[] content)
        {
            string filename = Path.Combine(_folder.FullName, name);
            File.WriteAllBytes(filename, content);
            return filename;
        }

        [Fact]
        public void ConnectsSilentlyOrInteractivelyOnlyWhenInstalled()
        {
            Assert.NotNull(VRD.Instance);
            Assert.True(VRD.IsVRDInstanceAvailable());
            Assert.Equal("5.4.84.771 - Sep 23 2016", VRD.VersionString);
            Assert.Equal(new[] { 5, 4, 84, 771 }, new[] { VRD.MajorVersion, VRD.MinorVersion, VRD.ReleaseVersion, VRD.BuildVersion });

            // In interactive mode the instance is reported unavailable, yet Instance still returns
            // an object of the asserted type; global:: makes that name resolve from the root
            // namespace rather than inside these test namespaces.
            VRD.InteractiveInstance = true;
            Assert.False(VRD.IsVRDInstanceAvailable());
            Assert.IsType<global::VideoReDo.VideoReDo>(VRD.Instance);

            VRD.QuitVRD();
            Assert.False(VRD.IsVRDInstanceAvailable());
            Assert.True(VRD.WaitForVRDToExit());

            var loaded = new ManualResetEventSlim();
            var loader = new VRD.AsyncLoader();
            loader.AsyncLoadCompleted += (sender, e) => loaded.Set();
            loader.LoadAsync();
            Assert.True(loaded.Wait(10000));

            // Removing the key makes VRD report no installation and Instance throw; Install then
            // puts the key back for later tests.
            Registry.CurrentUser.DeleteSubKeyTree(UninstallKey);
            VRD.QuitVRD();
            Assert.False(VRD.IsVRDInstalled());
            Assert.Throws<InvalidOperationException>(() => VRD.Instance);
            Install();
        }

        [Fact]
        public void ProfilesAreListedAndFound()
        {
            // Without the auto profile the list holds indices 1 to 7, so index 0 finds nothing.
            Assert.Equal(Enumerable.Range(1, 7).Select(i => (ushort)i), VRD.Profiles.Select(p => p.Index));
            Assert.Equal("MPEG2 Program Stream", VRD.Profiles[0].Name);
            Assert.Null(VRD.FindProfile(0));
            Assert.Equal("H.264 MP4", VRD.FindProfile(4).Name);
            Assert.Equal(4, VRD.FindProfile("H.264 MP4").Index);
            Assert.Null(VRD.FindProfile("h.264 mp4"));
            Assert.Equal("mp4", VRD.FindProfile("H.264 MP4").Extension);
            Assert.Equal("ac3", VRD.FindProfile("AC3 Audio").Extension);
            Assert.Null(VRD.FindProfile("Platinum Profile").XML);
            Assert.Null(VRD.FindProfile("Platinum Profile").Extension);
            Assert.Throws<ArgumentOutOfRangeException>(() => VRD.FindProfile(-1));

            // After clearing the list with the auto profile enabled, entry 0 is a shared auto
            // profile object with index 0 and extension Auto whose name cannot be changed.
            typeof(VRD).GetField("_profiles", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            VRD.AutoProfileEnabled = true;
            VRD.Profile auto = VRD.Profiles[0];
            Assert.True(auto.AutoProfile);
            Assert.Equal(0, auto.Index);
            Assert.Same(auto, VRD.FindProfile((ushort)0));
            Assert.Equal("Auto", auto.Extension);
            Assert.Throws<ArgumentException>(() => auto.Name = "Other");
        }

        [Fact]
        public void SaveQSFFilePicksTheTransportStreamProfile()
        {
            string mpeg2 = Media("mpeg2.mpg", Mpeg2);
            string h264 = Media("h264.mkv", H264);

            FileInfo saved = VRD.SaveQSFFile(mpeg2, Path.Combine(_folder.FullName, "mpeg2-qsf.mpg"));
            // The requested .mpg is replaced by .ts, and the saved file holds the same bytes as
            // the source.
            Assert.Equal(Path.Combine(_folder.FullName, "mpeg2-qsf.ts"), saved.FullName);
            Assert.Equal(Mpeg2, File.ReadAllBytes(saved.FullName));
            Assert.Equal("H.264 Transport Stream", VRD.FindQSFProfile(h264).Name);
            // An existing output is rejected unless the third argument is true.
            Assert.Throws<ArgumentException>(() => VRD.SaveQSFFile(mpeg2, saved.FullName));
            Assert.True(VRD.SaveQSFFile(mpeg2, saved.FullName, true).Exists);

            string huge = Media("huge.mpg", Mpeg2);
            using (var stream = new FileStream(huge, FileMode.Open))
            {
                // 1L << 40 sets the length to 1,099,511,627,776 bytes, which SaveQSFFile is
                // expected to reject.
                stream.SetLength(1L << 40);
            }
            Assert.Throws<ArgumentException>(() => VRD.SaveQSFFile(huge, Path.Combine(_folder.FullName, "huge-qsf.ts")));
            File.Delete(huge);
        }

        [Fact]
        public void SaveWithVRDUsesTheNamedOrAutoProfile()
        {
            string mpeg2 = Media("show.ts", Mpeg2);
            string h264 = Media("movie.ts", H264);
            VRD.AutoProfileEnabled = true;

            FileInfo named = VRD.SaveWithVRD(mpeg2, Path.Combine(_folder.FullName, "named.ts"), VRD.FindProfile("H.264 Matroska MKV"));
            Assert.Equal(Path.Combine(_folder.FullName, "named.mkv"), named.FullName);
            Assert.True(File.Exists(named.FullName));

            VRD.Profile auto = VRD.FindProfile((ushort)0);
            // The auto profile picks the output from the source: .mpg for the Mpeg2 bytes, and
            // .mp4 for H264 because the constructor set AutoProfileH264Type to MP4.
            Assert.EndsWith("auto-mpeg2.mpg", VRD.SaveWithVRD(mpeg2, Path.Combine(_folder.FullName, "auto-mpeg2.ts"), auto).FullName);
            Assert.EndsWith("auto-h264.mp4", VRD.SaveWithVRD(h264, Path.Combine(_folder.FullName, "auto-h264.ts"), auto).FullName);
            VRD.AutoProfileH264Type = VRD.AutoProfileH264Types.MKV;
            Assert.Equal("H.264 Matroska MKV", VRD.FindAutoProfile(h264).Name);
            var renamed = new VRD.Profile { Name = "Renamed Profile", Index = 4 };
            // Index 4 belongs to H.264 MP4, so a profile with a different name under that index is
            // rejected.
            Assert.Throws<InvalidOperationException>(() => VRD.SaveWithVRD(new FileInfo(mpeg2), Path.Combine(_folder.FullName, "renamed.mp4"), renamed));

            VRD.Profile mp4 = VRD.FindProfile("H.264 MP4");
            // By default the extension is replaced by the profile's, giving out.mp4; with both
            // flags false out.ts is kept, and a name without an extension fails.
            Assert.Equal("out.mp4", VRD.ValidateOutputFilename(Path.Combine(_folder.FullName, "out.ts"), mp4).Name);
            Assert.Equal("out.ts", VRD.ValidateOutputFilename(Path.Combine(_folder.FullName, "out.ts"), mp4, false, false).Name);
            Assert.Throws<ArgumentException>(() => VRD.ValidateOutputFilename(Path.Combine(_folder.FullName, "out"), mp4));
            Assert.Equal("project.VPrj", VRD.ValidateProjectFilename(Path.Combine(_folder.FullName, "project.txt")).Name);
            Assert.Throws<ArgumentException>(() => VRD.ValidateProjectFilename(Path.Combine(_folder.FullName, "project")));
        }

        [Fact]
        public void AdScanProjectFileAndFileValidation()
        {
            string mpeg2 = Media("scan.ts", Mpeg2);
            // The scan returns its source file and leaves it open in the instance.
            Assert.Equal(mpeg2, VRD.RunAdScan(mpeg2, true, false).FullName);
            Assert.True(VRD.IsFileOpen());
            Assert.Equal(mpeg2, VRD.Instance.OpenedFilename);

            FileInfo project = VRD.SaveProjectFile(mpeg2, Path.Combine(_folder.FullName, "scan.txt"));
            Assert.Equal("scan.VPrj", project.Name);
            Assert.Contains(mpeg2, File.ReadAllText(project.FullName));

            Assert.True(VRD.IsValidVRDFile(mpeg2));
            // A three-byte non-media file is not valid, and a missing file throws instead of
            // returning false.
            Assert.False(VRD.IsValidVRDFile(Media("notes.txt", new byte[] { 1, 2, 3 })));
            Assert.Throws<ArgumentException>(() => VRD.IsValidVRDFile(Path.Combine(_folder.FullName, "missing.ts")));
        }
    }
}
