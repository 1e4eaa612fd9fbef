/*
 * Holds one working-directory option.
 */
using prirenix.Utilities;

namespace prirenix.Options
{
    public class WorkingDirectoryOptions : CoreOptions, IWorkingDirectoryOptions
    {
        private readonly object ThreadLocker = new object();

        private WorkingDirectory _workDirectory;

        public WorkingDirectory WorkDirectory
        {
            // instantiate default value on first read
            get
            {
                lock (ThreadLocker)
                {
                    // The default is stored through SetOptionsProperty, so that first read raises
                    // PropertyChanged for WorkDirectory while the lock is held; a later null
                    // assignment makes the next read create a fresh default.
                    if (_workDirectory == null)
                        SetOptionsProperty(ref _workDirectory, new WorkingDirectory { TopLevelWorkingFolderName = "prirenix" });
                    return _workDirectory;
                }
            }
            set { SetOptionsProperty(ref _workDirectory, value); }
        }
    }
}
