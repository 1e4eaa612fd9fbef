// Stand-in for VideoReDo, a host program reached through COM: the two automation classes under
// the CLSIDs that VRD.cs names, with its profiles, working on real files. It opens a file that
// holds MPEG-2 or H.264 video start codes, reports that encoding, saves the opened file under a
// profile by copying it, and writes project files naming it.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;

namespace VideoReDo
{
    [ComVisible(true)]
    [Guid("890F1ED4-6E97-4FD7-98C6-1C2D0C4D6D25")]
    public class VideoReDo : IVideoReDo
    {
        /// <summary>
        /// Name and FileType of each profile, 1-based in this order; "*" marks the one whose
        /// settings cannot be read.
        /// </summary>
        private static readonly string[,] _profiles =
        {
            { "MPEG2 Program Stream", "MPG" },
            { "MPEG2 Transport Stream", "TS" },
            { "H.264 Transport Stream", "TS" },
            { "H.264 MP4", "MP4" },
            { "H.264 Matroska MKV", "MKV" },
            { "AC3 Audio", "AC3-Wave" },
            { "Platinum Profile", "*" }
        };

        private string _openedFilename = string.Empty;

        public string VersionNumber
        {
            get { return "5.4.84.771 - Sep 23 2016"; }
            set { }
        }

        public string OpenedFilename
        {
            get { return _openedFilename; }
            set { }
        }

        public bool FileOpen(string szFilename)
        {
            if (Encoding(szFilename) == null)
            {
                return false;
            }
            _openedFilename = Path.GetFullPath(szFilename);
            return true;
        }

        public bool FileOpenBatch(string szFilename)
        {
            return FileOpen(szFilename);
        }

        public bool Close()
        {
            _openedFilename = string.Empty;
            return true;
        }

        public bool StartAdScan(int FastSearch, int AutoCut, int DisableDisplay)
        {
            return !string.IsNullOrEmpty(_openedFilename);
        }

        public string WriteProjectFile(string projectFilename)
        {
            if (string.IsNullOrEmpty(_openedFilename))
            {
                return string.Empty;
            }
            File.WriteAllText(projectFilename, "<VideoReDoProject><Filename>" + SecurityElement.Escape(_openedFilename) + "</Filename></VideoReDoProject>");
            return projectFilename;
        }

        /// <summary>
        /// The opened file, saved under the profile's name; empty when nothing is open or the
        /// profile is unknown.
        /// </summary>
        public string FileSaveProfile(string sfilename, string sProfileName)
        {
            if (string.IsNullOrEmpty(_openedFilename) || ProfileIndex(sProfileName) == 0)
            {
                return string.Empty;
            }
            File.Copy(_openedFilename, sfilename, true);
            return sfilename;
        }

        public uint GetProfilesCount()
        {
            return (uint)_profiles.GetLength(0);
        }

        public string GetProfileName(ushort iIndex)
        {
            return iIndex >= 1 && iIndex <= GetProfilesCount() ? _profiles[iIndex - 1, 0] : string.Empty;
        }

        public string GetProfileXML(ushort iIndex)
        {
            if (iIndex < 1 || iIndex > GetProfilesCount())
            {
                return string.Empty;
            }
            if (_profiles[iIndex - 1, 1] == "*")
            {
                return "*";
            }
            return "<VRDOutputProfile><Name>" + _profiles[iIndex - 1, 0] + "</Name><FileType>" + _profiles[iIndex - 1, 1] + "</FileType></VRDOutputProfile>";
        }

        public string GetProgramInfoXML()
        {
            return "<VRDProgramInfo><Encoding>" + (Encoding(_openedFilename) ?? string.Empty) + "</Encoding></VRDProgramInfo>";
        }

        private static ushort ProfileIndex(string name)
        {
            for (ushort i = 0; i < _profiles.GetLength(0); i++)
            {
                if (_profiles[i, 0] == name)
                {
                    return (ushort)(i + 1);
                }
            }
            return 0;
        }

        /// <summary>
        /// The first video start code in the file's first megabyte decides: a sequence header (00 00 01 B3) is MPEG2, a
        /// sequence parameter set (00 00 01, NAL type 7) is H.264; null for no file or neither.
        /// </summary>
        private static string Encoding(string filename)
        {
            if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
            {
                return null;
            }
            byte[] data = new byte[1 << 20];
            int length;
            using (FileStream stream = File.OpenRead(filename))
            {
                length = stream.Read(data, 0, data.Length);
            }
            for (int i = 0; i + 3 < length; i++)
            {
                if (data[i] != 0 || data[i + 1] != 0 || data[i + 2] != 1)
                {
                    continue;
                }
                if (data[i + 3] == 0xB3)
                {
                    return "MPEG2";
                }
                if ((data[i + 3] & 0x80) == 0 && (data[i + 3] & 0x1F) == 7)
                {
                    return "H.264";
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The silent automation class: it hands out the automation interface without a window.
    /// </summary>
    [ComVisible(true)]
    [Guid("3B394836-F59F-41C8-9E1C-590D0FB5BD70")]
    public class VideoReDoSilent
    {
        private readonly VideoReDo _interface = new VideoReDo();

        public object VRDInterface
        {
            get { return _interface; }
        }
    }
}
