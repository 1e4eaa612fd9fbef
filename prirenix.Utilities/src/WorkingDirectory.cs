using System;
using System.IO;
using System.Reflection;

namespace prirenix.Utilities
{
    /// <summary>
    /// The folder a program works in: common application data / top-level folder / (entry
    /// assembly name, when WorkingWithExe), created on first use, unless a folder is set.
    /// </summary>
    public class WorkingDirectory
    {
        private DirectoryInfo _info;

        public string TopLevelWorkingFolderName { get; set; }

        public bool WorkingWithExe { get; set; }

        public DirectoryInfo Info
        {
            get
            {
                if (_info != null)
                {
                    return _info;
                }
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), TopLevelWorkingFolderName ?? string.Empty);
                if (WorkingWithExe)
                {
                    path = Path.Combine(path, Assembly.GetEntryAssembly().GetName().Name);
                }
                return Directory.CreateDirectory(path);
            }
            set { _info = value; }
        }
    }
}
