/*
 * Wraps a VideoReDo COM automation object behind static members: a lazily created, lock-guarded
 * connection, a cached profile list, cached version numbers, and helpers that check paths, pick
 * profiles and drive saves, ad scans and project writes. Most operations go through Instance,
 * which builds the COM object on first read via GetVRD, so InteractiveInstance and
 * ConnectionTimeout have to be set before that first read. The save methods follow one order:
 * confirm the source exists, resolve the profile (QSF, or Auto when enabled), validate the
 * destination name against the profile's extension, require free space of twice the source size,
 * open the source unless it is already open, then call FileSaveProfile. The profile lookups open
 * the source to read its encoding and close it through the connection before returning a match.
 * The nested Profile reads its XML and extension lazily from the connection, and AsyncLoader
 * forces the first connection on a background worker.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml.Linq;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using VideoReDo;
using prirenix.Utilities;
using Logger = prirenix.Utilities.SimpleLogger;

namespace VRDnet
{
    /// <summary>
    /// Its state and operations are static; the private constructor stops instances, and padlock
    /// guards the lazily created connection and profile list.
    /// </summary>
    public sealed class VRD
    {
        //begin backend
        private static IVideoReDo _instance = null;
        
        /// <summary>
        /// Guards creation and reset of _instance and _profiles. C# locks are re-entrant on one
        /// thread, which is why the InteractiveInstance setter can read Instance while already
        /// holding this lock.
        /// </summary>
        private static readonly object padlock = new object();

        /// <summary>
        /// Read when GetVRD sets up its timer, and by WaitForVRDToExit, which turns it into whole
        /// seconds and doubles it: 30000 gives a 60 second wait.
        /// </summary>
        private static double _connectionTimeout = 30000; //in milliseconds, default timeout for VRD connection attempt.

        /// <summary>
        /// Read only inside GetVRD, so it decides the mode of the next connection created, not of
        /// one already cached.
        /// </summary>
        private static bool _interactiveInstance = false;

        /// <summary>
        /// Filled once by LoadProfiles on the first read of Profiles and not reset anywhere in this
        /// class, so a later change to AutoProfileEnabled does not add or drop the Auto entry.
        /// </summary>
        private static List<Profile> _profiles = null;

        /// <summary>
        /// Default container used by FindAutoProfile for H.264 sources.
        /// </summary>
        private static AutoProfileH264Types _autoProfileH264Type = AutoProfileH264Types.MP4;

        //used to cache the version numbers of the linked version of VRD
        //so we don't need to keep checking it
        private static int _majorVersion = -1;
        private static int _minorVersion = -1;
        private static int _releaseVersion = -1;
        private static int _buildVersion = -1;

        private VRD()
        {
            //this class is a singleton and should not be instantiated.
        }

        /// <summary>
        /// Selects the H.264 profile FindAutoProfile resolves to: MP4 maps to "H.264 MP4", and any
        /// other value falls through to "H.264 Matroska MKV".
        /// </summary>
        public enum AutoProfileH264Types
        {
            MP4 = 0,
            MKV = 1
        }
		
		/// <summary>
		/// The null check and the creation both happen under padlock, so concurrent first readers
		/// create one COM object. If GetVRD throws, _instance stays null and the next read tries
		/// again.
		/// </summary>
		public static IVideoReDo Instance
        {
            get
            {
                lock (padlock)
                {
                    if (_instance == null)
                    {
                        _instance = GetVRD();
                    }
                    return _instance;
                }
            }
        }
        
        /// <summary>
        /// Milliseconds. Example: 50 throws ArgumentOutOfRangeException while 100 is stored.
        /// Changing it after a connection exists affects only later connections and
        /// WaitForVRDToExit.
        /// </summary>
        public static double ConnectionTimeout
        {
            get { return _connectionTimeout; }
            set
            {
                if (value >= 100)
                {
					_connectionTimeout = value; 
				}
                else
                {
					throw new ArgumentOutOfRangeException("ConnectionTimeout", "The ConnectionTimeout must be at least 100 milliseconds.");
				}
            }
        }
        
        /// <summary>
        /// Indicates if this VideoReDo Interface instance using the interactive mode of VideoReDo
        /// or silent mode.  Setting this will clear the current instance immediately, and any
        /// existing connnection will be lost.  You must only do this once, and before obtaining a
        /// connection.  Obtaining the connection puts it into the correct mode, and it canont be
        /// changed until the connection is closed, should you call the close method.
        /// </summary>
        public static bool InteractiveInstance
        {
            get { return _interactiveInstance; }
            // Only a true value drops an existing connection; storing false leaves any cached
            // connection in whatever mode it was created in until QuitVRD clears it.
            set
            {
                if (value)
                {
                    lock (padlock)
                    {
                        //clear the current instance
                        if (_instance != null)
                        {
                            // Instance re-enters the lock held here and, since _instance is
                            // non-null, returns the cached object, so no new connection is made
                            // just to close it.
                            Instance.Close();
                            _instance = null;
                        }
                    }
                }
                _interactiveInstance = value;
            }
        }
        
        /// <summary>
        /// Scans every running process and is true when any name contains "VideoReDo" and does not
        /// contain "MCVideoRedoer", both case-insensitively. It does not look at _instance, so it
        /// can report a process this class never started.
        /// </summary>
        public static bool IsVRDRunning
        {
            get
            {
                Process[] allProc = Process.GetProcesses();
                foreach (Process proc in allProc)
                {
                    if ((proc.ProcessName.IndexOf("VideoReDo", StringComparison.OrdinalIgnoreCase) >= 0)
                        && (proc.ProcessName.IndexOf("MCVideoRedoer", StringComparison.OrdinalIgnoreCase) < 0))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        
        /// <summary>
        /// The first read connects through LoadProfiles and caches the result under padlock. The
        /// cached list itself is returned, so every caller shares, and can change, the same list.
        /// </summary>
        public static List<Profile> Profiles
        {
            get
            {
                lock (padlock)
                {
                    if (_profiles == null)
                    {
                        _profiles = LoadProfiles();
                    }
                    return _profiles;
                }
            }
        }
        
        /// <summary>
        /// Read by LoadProfiles, only on the first load, to prepend the Auto entry, and by
        /// SaveWithVRD to decide whether an Auto profile is swapped for a concrete one.
        /// </summary>
        public static bool AutoProfileEnabled { get; set; }
        /// <summary>
        /// Indicates which container is used for H.264 content when the Auto Profile is selected.
        /// </summary>
        /// <remarks>
        /// Only applies to H.264 video output.  MPEG2 content always uses the MPEG2 Program Stream profile.
        /// </remarks>
        public static AutoProfileH264Types AutoProfileH264Type
        {
            get { return _autoProfileH264Type; }
            set { _autoProfileH264Type = value; }
        }
        
        /// <summary>
        /// Queries the connection on every read, connecting first if needed, and refreshes the four
        /// cached version parts through FillVersionNumbers. A null or empty reply returns null and
        /// leaves the cache unchanged.
        /// </summary>
        public static string VersionString
		{
			get
			{
                string version = Instance.VersionNumber;				
				if (String.IsNullOrEmpty(version))
				{
					return null;
				}
				FillVersionNumbers(version);
				return version;
			}
		}

        /// <summary>
        /// -1 marks a part not parsed yet. Reading VersionString already fills the cache, and the
        /// result is parsed a second time here; a part the version string lacks stays -1, so each
        /// read queries the connection again.
        /// </summary>
        public static int MajorVersion
        {
            get
            {
                if (_majorVersion == -1)
                {
                    FillVersionNumbers(VersionString);
                }
                return _majorVersion;
            }
        }

        public static int MinorVersion
        {
            get
            {
                if (_minorVersion == -1)
                {
                    FillVersionNumbers(VersionString);
                }
                return _minorVersion;
            }
        }

        public static int ReleaseVersion
        {
            get
            {
                if (_releaseVersion == -1)
                {
                    FillVersionNumbers(VersionString);
                }
                return _releaseVersion;
            }
        }

        public static int BuildVersion
        {
            get
            {
                if (_buildVersion == -1)
                {
                    FillVersionNumbers(VersionString);
                }
                return _buildVersion;
            }
        }
        
        /// <summary>
        /// Delegates to a utility check for an installed application named "VideoReDo TVSuite",
        /// compared case-insensitively; GetVRD refuses to connect when this is false.
        /// </summary>
        public static bool IsVRDInstalled()
        {
            if (FilesystemUtilities.IsApplicationInstalled("VideoReDo TVSuite",StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Checks the install, starts a one-shot timer, then creates the COM class by GUID.
        /// Interactive mode uses the created object directly as IVideoReDo, while silent mode reads
        /// its VRDInterface property and casts that. Any exception in either branch is rethrown as
        /// InvalidComObjectException with the original as inner exception.
        /// </summary>
        private static IVideoReDo GetVRD()
        {
            if (!IsVRDInstalled())
            {
                throw new InvalidOperationException("VideoReDo TVSuite 4 is not installed, or the installation is corrupt.  Please reinstall or troubleshoot VideoReDo TVSuite 4 before use.");
            }

            IVideoReDo vrd = null;

            // A System.Timers timer raises Elapsed on a thread-pool thread, so
            // CancelConnectionEvent runs apart from the thread blocked in COM creation.
            System.Timers.Timer connectionTimeout = new System.Timers.Timer();
            connectionTimeout.Elapsed += new System.Timers.ElapsedEventHandler(CancelConnectionEvent);
            // With AutoReset false, Elapsed is raised at most once for this connection attempt.
            connectionTimeout.AutoReset = false; //just to make sure it stays stopped
            connectionTimeout.Interval = ConnectionTimeout;
            connectionTimeout.Enabled = true; //Start this baby up!

            try
            {
                if (InteractiveInstance)
                {
                    VideoReDo.VideoReDo vrdClass =
                        (VideoReDo.VideoReDo)ComObjects.CreateInstance(new Guid("890F1ED4-6E97-4FD7-98C6-1C2D0C4D6D25"));
                    // The interactive class is returned as IVideoReDo with no further cast, unlike
                    // the silent branch.
                    vrd = vrdClass;
                    // The timer is stopped on success; the finally block closes it either way.
                    connectionTimeout.Enabled = false; //disable the timer
                    return vrd;
                }
                else
                {
                    VideoReDo.VideoReDoSilent vrdClass =
                        (VideoReDo.VideoReDoSilent)ComObjects.CreateInstance(new Guid("3B394836-F59F-41C8-9E1C-590D0FB5BD70"));

                    //vrdInterface is a variant, and must be typecast.
                    dynamic inter = vrdClass.VRDInterface;
                    vrd = (IVideoReDo)inter;

                    connectionTimeout.Enabled = false; //disable the timer
                    return vrd;
                }
            }
            catch (Exception ex)
            {
                StringBuilder error = new StringBuilder();
                error.AppendLine("VideoReDo COM Initialization Failed.");
                error.AppendLine("  The VideoReDo COM Interface must be registered on the system before this application can be used.");
                error.AppendLine("  For this, VideoReDo must have a valid license and if UAC is enabled, you often must run VideoReDo as an Administrator at least once before use.");
                throw new InvalidComObjectException(error.ToString(), ex);
            }
            finally
            {
                // Runs whether creation returned or threw, releasing the timer after each attempt.
                connectionTimeout.Close();
            }
        }
        
        /// <summary>
        /// Loads the profiles from VRD.
        /// </summary>
        /// <returns>The list of profiles loaded from VRD</returns>
        private static List<Profile> LoadProfiles()
        {
            // Asks for the count, throws when it is zero, prepends the Auto entry if enabled, then
            // names each index from 1 to the count. Example: count 3 with Auto enabled gives
            // [Auto(0), 1, 2, 3]; with it disabled, [1, 2, 3].
            uint numProfiles = Instance.GetProfilesCount();
            List<Profile> profiles = new List<Profile>();
            if (numProfiles == 0)
            {
                throw new InvalidOperationException("VideoReDo reports zero profiles.  Installation is likely corrupt.");
            }
            if (AutoProfileEnabled)
            {
                profiles.Add(new Profile(true));
            }
            // Indices are 1-based here; 0 belongs only to the Auto entry, so FindProfile(0) finds
            // something only when that entry was added.
            for (ushort i = 1; i <= numProfiles; i++)
            {
                Profile p = new Profile();
                p.Name = Instance.GetProfileName(i); //Assumption: They will come back in this same order consistently
                p.Index = i;
                profiles.Add(p);
            }
            return profiles;
        }

        private static void FillVersionNumbers(string versionString)
		{
			if (!String.IsNullOrEmpty(versionString))
			{
				string[] parts = versionString.Split('.');
				if (!string.IsNullOrEmpty(parts[0]))
				{
					_majorVersion  = Convert.ToInt32(parts[0].Trim());
				}
				if (!string.IsNullOrEmpty(parts[1]))
				{
					_minorVersion = Convert.ToInt32(parts[1].Trim());
				}
				if (!string.IsNullOrEmpty(parts[2]))
				{
					_releaseVersion = Convert.ToInt32(parts[2].Trim());
				}
				int splitIndex = parts[3].Trim().IndexOf(" - ");
				if (splitIndex > 0)
				{
					_buildVersion = Convert.ToInt32(parts[3].Substring(0, splitIndex));
				}
			}
		}
        //end backend
		
        public class Profile
        {
            /// <summary>
            /// Used by LoadProfiles for the ordinary, numbered profiles.
            /// </summary>
            public Profile()
            {
                
            }

            /// <summary>
            /// True builds the Auto entry, named "Auto Profile" with Index 0; false behaves like
            /// the default constructor.
            /// </summary>
            public Profile(bool autoProfileMode)
            {
                if (autoProfileMode)
                {
                    AutoProfile = true;
                }
            }

            /// <summary>
            /// _xml and _extension are caches filled on first read; _autoProfile is set only
            /// through the private AutoProfile setter.
            /// </summary>
            string _name;
            ushort _index;
            string _xml;
            string _extension;
            bool _autoProfile;

            /// <summary>
            /// Writes are rejected once AutoProfile is true, which is why the AutoProfile setter
            /// assigns Name before it sets the flag.
            /// </summary>
            public string Name
            {
                get { return _name; }
                set 
                {
                    if (AutoProfile)
                    {
                        throw new ArgumentException("You cannot set the name of the Auto Profile.", "Name");
                    }
                    else
                    {
                        _name = value; 
                    }
                }
            }

            public ushort Index
            {
                get { return _index; }
                set 
                {
                    if (AutoProfile)
                    {
                        throw new ArgumentException("You cannot set the index of the Auto Profile.", "Index");
                    }
                    else
                    {
                        _index = value;
                    }
                }
            }

            /// <summary>
            /// Fetched from the connection by Index on first read and cached. A reply starting with
            /// "*" is neither cached nor returned, so each later read asks the connection again.
            /// </summary>
            public string XML
            {
                get
                {
                    if (string.IsNullOrEmpty(_xml))
                    {
                        string profileXml = VRD.Instance.GetProfileXML(this.Index);
                        if (StringUtilities.Left(profileXml, 1) != "*")
                        {
                            this._xml = profileXml;
                        }
                        else
                        {
                            return null; //platinum profile, not readable
                        }
                    }
                    return _xml;
                }
            }

            /// <summary>
            /// The Auto entry always reports "Auto". Other profiles take the first FileType value
            /// from XML, lowercased and cached; null when XML is unreadable, which
            /// ValidateOutputFilename turns into an ArgumentException.
            /// </summary>
            public string Extension
            {
                get
                {
                    //AutoProfiles have an extension of 'Auto'
                    if (AutoProfile)
                    {
                        return "Auto";
                    }
                    else if (String.IsNullOrEmpty(_extension))
                    {
                        if (!string.IsNullOrEmpty(XML))
                        {
                            _extension = GetProfileExtension(XML).ToLower();
                        }
                        else
                        {
                            return null; //platinum profile, not readable
                        }
                    }
                    return _extension;
                }
            }

            /// <summary>
            /// The private setter assigns Name and Index before storing the flag, because both
            /// setters throw once the flag is true; reversing those steps would make the Auto
            /// constructor throw.
            /// </summary>
            public bool AutoProfile
            {
                get 
                {
                    return _autoProfile;
                }
                private set
                {
                    if (value)
                    {
                        Name = "Auto Profile";
                        Index = 0;
                    }
                    _autoProfile = value;
                }
            }

            /// <summary>
            /// Takes the first FileType element anywhere in the XML; First throws
            /// InvalidOperationException when there is none. Text from the first dash on is dropped
            /// when the dash is not at position 0: "AC3-Wave" becomes "AC3", and the Extension
            /// getter lowercases that to "ac3".
            /// </summary>
            private string GetProfileExtension(string xmlString)
            {
                XElement root = XElement.Parse(xmlString);
                var fileExtensionNodes =
                    from el in root.Descendants("FileType")
                    select el;
                string fileExtension = (string)fileExtensionNodes.First();
                //extension sometime have a - cut off after the dash, and should be dropped (AC3-Wave)
                int splitIndex = fileExtension.IndexOf("-");
                if (splitIndex > 0)
                {
                    fileExtension = fileExtension.Substring(0, splitIndex);
                }
                return fileExtension;
            }
        }
       
        /// <summary>
        /// Connects off the calling thread: the worker reads VersionString, which goes through
        /// Instance. On success it logs the version and raises AsyncLoadCompleted; on failure it
        /// throws from the completion handler, which BackgroundWorker runs on the thread that
        /// started it when that thread has a synchronization context.
        /// </summary>
        public class AsyncLoader
        {
            public void LoadAsync()
            {
                BackgroundWorker loadingWorker = new BackgroundWorker();
                loadingWorker.DoWork +=new DoWorkEventHandler(loadingWorker_DoWork);
                loadingWorker.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(loadingWorker_RunWorkerCompleted);
                loadingWorker.RunWorkerAsync();
            }

            private void loadingWorker_DoWork(object sender, DoWorkEventArgs e)
            {
                // This read is where the connection is created, and it also fills the cached
                // version numbers.
                e.Result = VRD.VersionString;
            }

            //local event handlers
            private void loadingWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                // A failure is rethrown here rather than reported through the event, so
                // AsyncLoadCompleted is raised only after a successful load.
                if (e.Error != null)
                {
                    throw new InvalidComObjectException("There was an unhandled error connecting to VideoReDo: " + e.Error.Message, e.Error);
                }
                else
                {
                    string vrdVersion = (string)e.Result;
                    Logger.Instance.AddLogMessage("VideoReDo Loaded.  Version: " + vrdVersion);
                    OnAsyncLoadCompleted(EventArgs.Empty);
                }
            }

            public event EventHandler AsyncLoadCompleted;

            protected virtual void OnAsyncLoadCompleted(EventArgs e)
            {
                // Copying the delegate first means a handler removed between the null check and
                // the call cannot cause a null invocation.
                EventHandler handler = AsyncLoadCompleted;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        /// <summary>
        /// Determines if an instance of VideoReDo is currently running.
        /// Verification that VRD is running is not enough, as any COM
        /// interface change could break communication between this library
        /// and VRD if not done correctly.
        /// </summary>
        public static bool IsVRDInstanceAvailable()
        {
            // Only reports whether a connection is cached; unlike Instance it never creates one
            // and never calls COM.
            if (_instance == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads Instance, so it connects first when no connection is cached; a null or empty
        /// OpenedFilename counts as no open file.
        /// </summary>
        public static bool IsFileOpen()
        {
            if (string.IsNullOrEmpty(Instance.OpenedFilename))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This method forces VideoReDo to cleanly unload, which is sometimes
        /// important if you have called a method that leaves the program open
        /// on the desktop with the interactive interface.  Unless a video
        /// is actively open, this will close VideoReDo, but sometimes returns
        /// before VRD has fully exited.  Please use the <see cref="WaitForVRDToExit"/>
        /// method if you need to guarantee the exit of VRD.<br />
        /// <br />
        /// This method also calls .Close(), but specifically
        /// sets the instance to null.
        /// </summary>
        public static void QuitVRD()
        {
            // Reads _instance directly rather than through Instance, so it never connects just to
            // close. The profile list and version caches are kept.
            lock (padlock)
            {
                if (_instance != null)
                {
                    _instance.Close();
                }
                _instance = null;
            }
        }

        /// <summary>
        /// In those cases where VideoReDo is loaded via the interactive
        /// method and the program window is left on the desktop this
        /// will force VRD to exit and then then by default wait for up to
        /// twice the normal connection timeout.
        /// </summary>
        /// <returns>True if VRD exits successfully and within the time
        /// limit, otherwise fails.</returns>
        public static bool WaitForVRDToExit() 
        {
            // Polls the process list once per second and does not close anything itself.
            // maximumWait is whole seconds of ConnectionTimeout times two: 30000 gives 60, 1500
            // gives 2, and 900 gives 0, in which case a running process returns false without
            // sleeping.
            bool hasWaitTimedOut = false;
            int waitCount = 0;
            int maximumWait = (int)(VRD.ConnectionTimeout / 1000) * 2;
            Logger.Instance.AddLogMessage("Waiting for VideoReDo to exit for " + maximumWait + " seconds...");
            // The loop ends only through a break; hasWaitTimedOut records which break was taken.
            while (!hasWaitTimedOut)
            {
                if (!VRD.IsVRDRunning)
                {
                    break;
                }
                else
                {
                    if (waitCount >= maximumWait)
                    {
                        hasWaitTimedOut = true;
                        break;
                    }
                    else
                    {
                        // Polls once a second. The real wait can slightly exceed maximumWait
                        // seconds, because enumerating processes also takes time.
                        Thread.Sleep(1000);
                        waitCount += 1;
                    }
                }
            }
            if (!hasWaitTimedOut)
            {
                Logger.Instance.AddLogMessage("VideoReDo Exited.");
                return true;
            }
            else
            {
                Logger.Instance.AddLogMessage("VideoReDo failed to exit within " + maximumWait + " seconds.");
                return false;
            }
        }

        /// <summary>
        /// Linear search of Profiles returning the first entry with that Index; the first read of
        /// Profiles may connect. A miss logs a warning and returns null.
        /// </summary>
        public static Profile FindProfile(ushort index)
        {
            Profile p = Profiles.Find(pf => pf.Index == index);
            if (p == null)
            {
                Logger.Instance.AddLogMessage("WARNING: Profile index not found: " + index);
                return null;
            }
            else
            {
                return p;
            }
        }

        /// <summary>
        /// Accepts only 0 to 65535 so the cast to ushort cannot wrap: -1 or 70000 throw
        /// ArgumentOutOfRangeException, while 0 matches only the Auto entry.
        /// </summary>
        public static Profile FindProfile(int index)
        {
            if (index >= 0 && index <= UInt16.MaxValue)
            {
                Profile p = Profiles.Find(pf => pf.Index == (ushort)index);
                if (p == null)
                {
                    Logger.Instance.AddLogMessage("WARNING: Profile index not found: " + index);
                    return null;
                }
                return p;
            }
            else
            {
                throw new ArgumentOutOfRangeException("Profile index out of range.  Provided: " + index 
                    + " (Min: " + UInt16.MinValue + ", Max: " + UInt16.MaxValue + ")", "index");
            }
        }
        
        /// <summary>
        /// Matches names exactly and case-sensitively, returning the first hit. A null or empty
        /// name returns null without logging.
        /// </summary>
        public static Profile FindProfile(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            Profile p = Profiles.Find(pf => pf.Name == name);
            if (p == null)
            {
                Logger.Instance.AddLogMessage("WARNING: Profile name not found: " + name);
                return null;
            }
            return p;
        }
        
        /// <summary>
        /// Opens the source with FileOpen, reads its encoding, and maps MPEG2 to "MPEG2 Transport
        /// Stream" and H.264 to "H.264 Transport Stream"; other encodings log and return null.
        /// Instance.Close is reached only on the path that returns a match.
        /// </summary>
        public static Profile FindQSFProfile(string sourceFilename)
        {
            if (Instance.FileOpen(sourceFilename))
            {
                string encoding = GetProgramEncoding(Instance.GetProgramInfoXML());
                if (string.IsNullOrEmpty(encoding))
                {
                    Logger.Instance.AddLogMessage("ERROR: QSF Profile cannot be found. VideoReDo cannot determine the encoding type of the source file.");
                    return null;
                }
                
                //The required profile.
                string profileName = null;
                
                //determine what type of file the encoding came back as
                //and get the appropriate stream format to go with it.
                //These profile names are bit-exact matches.
                switch (encoding)
                {
                    case "MPEG2":
                        profileName = "MPEG2 Transport Stream";
                        break;
                    case "H.264":
                        profileName = "H.264 Transport Stream";
                        break;
                    default:
                        Logger.Instance.AddLogMessage("ERROR: QSF Profile cannot be found. Source File has an invalid Encoding type: " + encoding);
                        return null;
                }

                Profile match = FindProfile(profileName);
                
                //it failed to match a valid profile, this is an error condition and
                //should not happen in normal operation and should not be recoverable
                if (match == null)
                {
                    // These profile names are required to exist, so a miss is thrown rather than
                    // returned as null like the other failures.
                    throw new InvalidOperationException("VideoReDo is missing a default, non-removable profile required for QSF: " + profileName);
                }

                Instance.Close();
                return match;
            }
            else
            {
                throw new ArgumentException("VideoReDo Failed to open the file: " + sourceFilename, "sourceFilename");
            }
        }

        /// <summary>
        /// Same flow as FindQSFProfile with a different mapping: MPEG2 goes to "MPEG2 Program
        /// Stream", and H.264 goes to MP4 or MKV according to AutoProfileH264Type.
        /// </summary>
        public static Profile FindAutoProfile(string sourceFilename)
        {
            if (Instance.FileOpen(sourceFilename))
            {
                string encoding = GetProgramEncoding(Instance.GetProgramInfoXML());
                if (string.IsNullOrEmpty(encoding))
                {
                    Logger.Instance.AddLogMessage("ERROR: Auto Profile cannot be found. VideoReDo cannot determine the encoding type of the source file.");
                    return null;
                }

                //The required profile.
                string profileName = null;
                
                //determine what type of file the encoding came back as
                //and get the appropriate stream format to go with it.
                //These profile names are bit-exact matches.
                switch (encoding)
                {
                    case "MPEG2":
                        profileName = "MPEG2 Program Stream";
                        break;
                    case "H.264":
                        switch (AutoProfileH264Type)
                        {
                            case AutoProfileH264Types.MP4:
                                profileName = "H.264 MP4";
                                break;
                            default:
                                profileName = "H.264 Matroska MKV";
                                break;
                        }
                        break;
                    default:
                        Logger.Instance.AddLogMessage("ERROR: Auto Profile cannot be found. Source File has an invalid Encoding type: " + encoding);
                        return null;
                }

                Profile match = FindProfile(profileName);

                //it failed to match a valid profile, this is an error condition and
                //should not happen in normal operation and should not be recoverable
                if (match == null)
                {
                    throw new InvalidOperationException("VideoReDo is missing a default profile required for Auto Profile Mode: " + profileName);
                }

                Instance.Close();
                return match;
            }
            else
            {
                throw new ArgumentException("VideoReDo Failed to open the file: " + sourceFilename, "sourceFilename");
            }
        }

        /// <summary>
        /// Convenience form that drops the free-space figure.
        /// </summary>
        private static bool CheckAvailableSpace(FileInfo sourceFile, FileInfo outputFile, uint multiplier)
        {
            ulong discard;
            return CheckAvailableSpace(sourceFile, outputFile, multiplier, out discard);
        }

        /// <summary>
        /// Required space is source length times multiplier, compared with the free space of the
        /// output's directory. Example: a 3 GB source with multiplier 2 needs 6 GB; exactly 6 GB
        /// free passes. A multiplier of 0 throws before any disk query.
        /// </summary>
        private static bool CheckAvailableSpace(FileInfo sourceFile, FileInfo outputFile, uint multiplier, out ulong freeSpaceAvailable)
        {
            if (multiplier == 0)
            {
                throw new ArgumentOutOfRangeException("The multiplier must be greater than zero.", "multiplier");
            }
            ulong requiredSpace = (ulong)sourceFile.Length * multiplier;
            
            //Since we can't dump the QSF upstream of ourselves, must have the available
            //space on the destination drive.

            freeSpaceAvailable = FilesystemUtilities.GetDirectoryFreeSpace(outputFile.Directory);
            if (freeSpaceAvailable < requiredSpace)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the text of the first Encoding element anywhere in the program info XML; First
        /// throws when there is none.
        /// </summary>
        private static string GetProgramEncoding(string xmlString)
        {
            //<Encoding>H.264/MVC</Encoding>
            XElement root = XElement.Parse(xmlString);
            var encodingNodes =
                from el in root.Descendants("Encoding")
                select el;
            return (string)encodingNodes.First();
        }

        /// <summary>
        /// Wraps the path in a FileInfo and delegates to the FileInfo overload.
        /// </summary>
        public static bool IsValidVRDFile(string filename)
        {
            FileInfo file = new FileInfo(filename);
            return IsValidVRDFile(file);
        }

        /// <summary>
        /// Validity means the open succeeds: the file is opened in batch mode through
        /// OpenFileIfNotOpen and stays open afterwards. If it is already the open file, true is
        /// returned without reopening. A missing file throws instead of returning false.
        /// </summary>
        public static bool IsValidVRDFile(FileInfo file)
        {
            file.Refresh();
            if (!file.Exists)
            {
                throw new ArgumentException("The file provided must exist on disk to be checked, and it does not: " + file.FullName, "file");
            }
            else
            {
                //opening the file will trigger the parse and verify processes
                //which is how we validate the file
                if (OpenFileIfNotOpen(file, true))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// File.Exists is false for null, empty or directory paths, so each of these throws
        /// ArgumentException here.
        /// </summary>
        public static FileInfo ValidateSourceFilename(string sourceFilename)
        {
            FileInfo sourceFile = null;
            if (File.Exists(sourceFilename)) //however, there is a file there, so it should be ok.
            {
                sourceFile = new FileInfo(sourceFilename);
            }
            else
            {
                StringBuilder error = new StringBuilder();
                error.AppendLine("ERROR: Source Filename validation failed: " + sourceFilename);
                error.AppendLine("  The provided source filename does not exist.");
                throw new ArgumentException(error.ToString(), "sourceFilename");
            }
            return sourceFile;
        }

        /// <summary>
        /// A missing file throws. When the same full path is already open, true is returned without
        /// reopening, whatever mode it was opened in. Otherwise qsfMode picks FileOpenBatch over
        /// FileOpen and that call's result is returned.
        /// </summary>
        public static bool OpenFileIfNotOpen(FileInfo fileToOpen, bool qsfMode)
        {
            fileToOpen.Refresh();
            if (!fileToOpen.Exists)
            {
                throw new ArgumentException("The provided source file does not exist on disk: " + fileToOpen.FullName, "fileToOpen");
            }
            else if (IsFileOpen())
            {
                // Ordinal, case-sensitive comparison: a path differing only in letter case leads
                // to a fresh open.
                if (Instance.OpenedFilename == fileToOpen.FullName)
                {
                    return true;
                }
                else
                {
                    if (qsfMode)
                    {
                        if (Instance.FileOpenBatch(fileToOpen.FullName))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (Instance.FileOpen(fileToOpen.FullName))
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                if (qsfMode)
                {
                    if (Instance.FileOpenBatch(fileToOpen.FullName))
                    {
                        return true;
                    }
                }
                else
                {
                    if (Instance.FileOpen(fileToOpen.FullName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Defaults: no overwrite, and the profile's extension is enforced.
        /// </summary>
        public static FileInfo ValidateOutputFilename(string outputFilename, Profile profile)
        {
            return ValidateOutputFilename(outputFilename, profile, false, true);
        }

        public static FileInfo ValidateOutputFilename(string outputFilename, Profile profile, bool overwrite)
        {
            return ValidateOutputFilename(outputFilename, profile, overwrite, true);
        }
        
        /// <summary>
        /// Requires a readable profile extension; an unreadable profile XML gives a null extension
        /// and an ArgumentException naming the profile.
        /// </summary>
        public static FileInfo ValidateOutputFilename(string outputFilename, Profile profile, bool overwrite, bool enforceFileExtension)
        {
            if (string.IsNullOrEmpty(profile.Extension))
            {
                StringBuilder error = new StringBuilder();
                error.AppendLine("ERROR: Destination Profile Validation failed: " + profile.Name);
                error.AppendLine("  The Destination Profile\'s file extension could not be obtained.");
                throw new ArgumentException(error.ToString(), "profile");
            }
            return ValidateDestinationFilename(outputFilename, profile.Extension, overwrite, enforceFileExtension);
        }
        
        /// <summary>
        /// Project files use the "VPrj" extension, with no overwrite and extension enforcement by
        /// default.
        /// </summary>
        public static FileInfo ValidateProjectFilename(string outputFilename)
        {
            return ValidateProjectFilename(outputFilename, false, true);
        }

        public static FileInfo ValidateProjectFilename(string outputFilename, bool overwrite, bool enforceFileExtension)
        {
            return ValidateDestinationFilename(outputFilename, "VPrj", overwrite, enforceFileExtension);
        }

        /// <summary>
        /// Checks in order: extension non-empty, free of spaces and accepted by the utility check;
        /// output name non-empty; output name has an extension. With enforcement on, the extension
        /// is replaced, so "C:\out\show.ts" with "mp4" becomes "C:\out\show.mp4".
        /// </summary>
        private static FileInfo ValidateDestinationFilename(string outputFilename, string extension, bool overwrite, bool enforceFileExtension)
        {
            FileInfo destination = null;

            if (string.IsNullOrEmpty(extension))
            {
                StringBuilder error = new StringBuilder();
                error.AppendLine("ERROR: Destination Filename Validation failed: " + outputFilename);
                error.AppendLine("  The provided filename extension is null or empty.");
                throw new ArgumentNullException("extension", error.ToString());
            }
            if (extension.Contains(" ") || !StringUtilities.IsValidFileExtension(extension, false))
            {
                StringBuilder error = new StringBuilder();
                error.AppendLine("ERROR: Destination Filename Validation failed: " + outputFilename);
                error.AppendLine("  The provided filename extension is invalid: " + extension);
                throw new ArgumentException(error.ToString(), "extension");
            }

            if (String.IsNullOrEmpty(outputFilename))
            {
                StringBuilder error = new StringBuilder();
                error.AppendLine("ERROR: Destination Filename Validation failed: " + outputFilename);
                error.AppendLine("  The provided output filename is null or empty.");
                throw new ArgumentNullException("outputFilename", error.ToString());
            }
            
            try
            {
                // Path.HasExtension is false for a name such as "show" or "show.", so names
                // without an extension are rejected.
                if (Path.HasExtension(outputFilename))
                {
                    destination = new FileInfo(outputFilename);
                    if (enforceFileExtension && !string.Equals(destination.Extension, extension, StringComparison.OrdinalIgnoreCase))
                    {
                        destination = new FileInfo(Path.ChangeExtension(outputFilename, extension));
                    }
                }
                else
                {
                    StringBuilder error = new StringBuilder();
                    error.AppendLine("ERROR: Destination Filename Validation failed: " + outputFilename);
                    error.AppendLine("  The destination path is invalid (must be a filename with an extension).");
                    throw new ArgumentException(error.ToString(), "outputFilename");
                }
            }
            catch (ArgumentException ex)
            {
                StringBuilder error = new StringBuilder();
                error.AppendLine("ERROR: Destination Filename Validation failed: " + outputFilename);
                error.AppendLine("  The destination path is invalid (must be a filename with an extension).");
                throw new ArgumentException(error.ToString(), "outputFilename", ex);
            }
            
            // With overwrite true an existing file is returned as it is; nothing is deleted here.
            destination.Refresh();
            if (destination.Exists && !overwrite)
            {
                StringBuilder error = new StringBuilder();
                error.AppendLine("ERROR: Destination Filename Validation failed: " + outputFilename);
                error.AppendLine("  The destination file already exists and overwriting is disabled.");
                throw new ArgumentException(error.ToString(), "outputFilename");
            }

            return destination;
        }

        /// <summary>
        /// Defaults to no overwrite.
        /// </summary>
        public static FileInfo SaveQSFFile(string sourceFilename, string outputFilename)
        {
            return SaveQSFFile(sourceFilename, outputFilename, false);
        }

        /// <summary>
        /// Checks the path through ValidateSourceFilename before delegating.
        /// </summary>
        public static FileInfo SaveQSFFile(string sourceFilename, string outputFilename, bool overwrite)
        {
            FileInfo sourceFile = ValidateSourceFilename(sourceFilename);

            return SaveQSFFile(sourceFile, outputFilename, overwrite);
        }

        /// <summary>
        /// The profile is resolved before the destination is validated, because its extension
        /// drives that validation. FindQSFProfile opens the source with FileOpen, and the later
        /// open uses batch mode. The returned FileInfo is not refreshed after saving.
        /// </summary>
        public static FileInfo SaveQSFFile(FileInfo sourceFile, string outputFilename, bool overwrite)
        {
            sourceFile.Refresh(); //to be sure we have a current file status
            if (!sourceFile.Exists)
            {
                StringBuilder error = new StringBuilder();
                error.AppendLine("ERROR: Source File validation failed: " + sourceFile.FullName);
                error.AppendLine("  The provided source filename does not exist.");
                throw new ArgumentException(error.ToString(), "sourceFile");
            }

            Profile profile = FindQSFProfile(sourceFile.FullName);
            if (profile == null)
            {
                StringBuilder error = new StringBuilder();
                error.AppendLine("ERROR: Unable to Save QSF File for source file: " + sourceFile.FullName);
                error.AppendLine("  Unable to locate a valid QSF Profile to use for source file.");                    
                throw new ArgumentException(error.ToString(), "sourceFile");
            }

            FileInfo destinationFile = ValidateOutputFilename(outputFilename, profile, overwrite);

            //QSF Destination must have 2x space available as source file or more
            ulong freeSpace;
            // Example: a 4 GB source needs at least 8 GB free in the destination directory.
            if (!CheckAvailableSpace(sourceFile, destinationFile, 2, out freeSpace))
            {
                StringBuilder error = new StringBuilder();
                error.AppendLine("ERROR: Unable to Save QSF File for source file: " + sourceFile.FullName);
                error.AppendLine("  To destination: " + outputFilename);
                error.AppendLine("  The destination path does not have sufficient available space.");
                error.AppendLine("  Required: " + (sourceFile.Length * 2).ToString() + " bytes.  Available: " + freeSpace.ToString() + " bytes.");                    
                throw new ArgumentException(error.ToString(), "outputFilename");
            }


            //This is jank unless we open in BATCH mode, i.e. source file should already be open
            //in the proper mode, virtually guaranteeing a successful save of the file.
            if (OpenFileIfNotOpen(sourceFile, true))
            {
                // An empty or null returned name is treated as a failed save; otherwise the
                // validated destination is returned rather than the returned name.
                string finalName = Instance.FileSaveProfile(destinationFile.FullName, profile.Name);
                if (String.IsNullOrEmpty(finalName))
                {
                    throw new InvalidOperationException("Save Failed.");
                }
                return destinationFile;
            }
            else
            {
                throw new ArgumentException("VideoReDo Failed to open the file: " + sourceFile.FullName, "sourceFile");
            }
        }

        /// <summary>
        /// Null or empty throws ArgumentNullException before the existence check, which would
        /// otherwise raise ArgumentException.
        /// </summary>
        public static FileInfo RunAdScan(string sourceFilename, bool autoCut, bool enableDisplay)
        {
            if (String.IsNullOrEmpty(sourceFilename))
            {
                throw new ArgumentNullException("sourceFilename", "The provided source filename is empty.");
            }
            FileInfo sourceFile = ValidateSourceFilename(sourceFilename);
            return RunAdScan(sourceFile, autoCut, enableDisplay);
        }
        
        /// <summary>
        /// Maps each flag to the code the call expects: 1 when true and 2 when false, so autoCut
        /// true with enableDisplay false sends (1, 1, 2). The first argument is always 1.
        /// </summary>
        public static FileInfo RunAdScan(FileInfo sourceFile, bool autoCut, bool enableDisplay)
        {
            if (sourceFile == null)
            {
                throw new ArgumentNullException("sourceFile", "The sourceFile argument is null.");
            }

            int batch = 2;
            int display = 2;

            if (autoCut)
            {
                batch = 1;
            }
            
            if (enableDisplay)
            {
                display = 1;
            }

            // Opens in normal mode, not batch, and returns the source file once StartAdScan
            // returns.
            if (OpenFileIfNotOpen(sourceFile, false))
            {
                //returns void
                Instance.StartAdScan(1, batch, display);
                return sourceFile;
            }
            else
            {
                throw new ArgumentException("VideoReDo Failed to open the file: " + sourceFile.FullName, "sourceFile");
            }
        }
        
        /// <summary>
        /// Checks the source path before delegating.
        /// </summary>
        public static FileInfo SaveProjectFile(string sourceFilename, string projectFilename)
        {
            FileInfo sourceFile = ValidateSourceFilename(sourceFilename);
            return SaveProjectFile(sourceFile, projectFilename);
        }

        /// <summary>
        /// Defaults: no overwrite, and the VPrj extension is enforced.
        /// </summary>
        public static FileInfo SaveProjectFile(FileInfo sourceFile, string projectFilename)
        {
            return SaveProjectFile(sourceFile, projectFilename, false, true);
        }

        /// <summary>
        /// The project name is validated before the source is opened, so a bad destination throws
        /// without touching the connection.
        /// </summary>
        public static FileInfo SaveProjectFile(FileInfo sourceFile, string projectFilename, bool overwrite, bool enforceFileExtension)
        {
            FileInfo destination = ValidateProjectFilename(projectFilename, overwrite, enforceFileExtension);
            if (OpenFileIfNotOpen(sourceFile, false))
            {
                //returns void
                Instance.WriteProjectFile(destination.FullName);
                // Refreshing makes Exists and Length of the returned object reflect the project
                // file just written.
                destination.Refresh();
                return destination;
            }
            else
            {
                throw new ArgumentException("VideoReDo Failed to open the file: " + sourceFile.FullName, "sourceFile");
            }
        }
        
        /// <summary>
        /// These overloads default to no overwrite and enforced extension.
        /// </summary>
        public static FileInfo SaveWithVRD(string sourceFilename, string outputFilename, Profile profile)
        {
            FileInfo sourceFile = ValidateSourceFilename(sourceFilename);
            return SaveWithVRD(sourceFile, outputFilename, profile, false, true);
        }

        public static FileInfo SaveWithVRD(FileInfo sourceFile, string outputFilename, Profile profile)
        {
            return SaveWithVRD(sourceFile, outputFilename, profile, false, true);
        }

        public static FileInfo SaveWithVRD(FileInfo sourceFile, string outputFilename, Profile profile, bool overwrite)
        {
            return SaveWithVRD(sourceFile, outputFilename, profile, overwrite, true);
        }
        
        /// <summary>
        /// Flow matches SaveQSFFile except that the profile comes from the caller, the source opens
        /// in normal mode, and the extension check is optional.
        /// </summary>
        public static FileInfo SaveWithVRD(FileInfo sourceFile, string outputFilename, Profile profile, bool overwrite, bool enforceFileExtension)
        {
            sourceFile.Refresh(); //to be sure we have a current file status
            if (!sourceFile.Exists)
            {
                StringBuilder error = new StringBuilder();
                error.AppendLine("ERROR: Source File validation failed: " + sourceFile.FullName);
                error.AppendLine("  The provided source filename does not exist.");
                throw new ArgumentException(error.ToString(), "sourceFile");
            }

            //make sure we're in AutoProfile mode, otherwise we don't want to adjust the
            //profile without the caller expecting that.
            if (AutoProfileEnabled & profile.AutoProfile)
            {
                profile = FindAutoProfile(sourceFile.FullName);
                if (profile == null)
                {
                    StringBuilder error = new StringBuilder();
                    error.AppendLine("ERROR: Unable to Save File for source file: " + sourceFile.FullName);
                    error.AppendLine("  Unable to locate a valid Auto Profile to use for source file.");
                    throw new ArgumentException(error.ToString(), "sourceFile");
                }
            }

            FileInfo destinationFile = ValidateOutputFilename(outputFilename, profile, overwrite, enforceFileExtension);

            //Non-QSF Destination must have 2x space available as source file or more (just in case)
            ulong freeSpace;
            // Same twice-the-source rule as SaveQSFFile, measured in the destination's directory.
            if (!CheckAvailableSpace(sourceFile, destinationFile, 2, out freeSpace))
            {
                StringBuilder error = new StringBuilder();
                error.AppendLine("ERROR: Unable to Save QSF File for source file: " + sourceFile.FullName);
                error.AppendLine("  To destination: " + outputFilename);
                error.AppendLine("  The destination path does not have sufficient available space.");
                error.AppendLine("  Required: " + (sourceFile.Length * 2).ToString() + " bytes.  Available: " + freeSpace.ToString() + " bytes.");
                throw new ArgumentException(error.ToString(), "outputFilename");
            }

            // Normal mode here, batch mode in SaveQSFFile; a source already open under the same
            // path is not reopened in either case.
            if (OpenFileIfNotOpen(sourceFile, false))
            {
                string finalName = Instance.FileSaveProfile(destinationFile.FullName, profile.Name);
                if (String.IsNullOrEmpty(finalName))
                {
                    throw new InvalidOperationException("Save Failed.");
                }
                return destinationFile;
            }
            else
            {
                throw new ArgumentException("VideoReDo Failed to open the file: " + sourceFile.FullName, "sourceFile");
            }
        }

        /// <summary>
        /// Raised on a timer thread after ConnectionTimeout milliseconds unless GetVRD disabled the
        /// timer first. _instance is assigned only after GetVRD returns, so it is still null while
        /// creation is in progress, and this throws with the timeout converted to seconds.
        /// </summary>
        private static void CancelConnectionEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            if (_instance == null)
            {
                throw new InvalidOperationException("VideoReDo failed to load within timeout: " + TimeSpanUtil.ConvertMillisecondsToSeconds(ConnectionTimeout).ToString() + " seconds.");
            }
        }
    }
}
