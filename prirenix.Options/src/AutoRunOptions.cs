/*
 * Holds auto-run preferences whose setters go through SetOptionsProperty, so each real change
 * raises PropertyChanged with the property's name. LoadAutoRunSettings and SaveAutoRunSettings
 * copy ShowProgress and AutoExit between this object and the user-scoped application settings
 * store, and both end by saving that store.
 */
using System;

namespace prirenix.Options
{
    public class AutoRunOptions : CoreOptions, IAutoRunOptions
    {
        /// <summary>
        /// Kept as a plain int in the settings store; the explicit numbers 0 to 2 are the only ones
        /// LoadAutoRunSettings accepts, and any other stored number is treated as invalid.
        /// </summary>
        public enum ShowProgressStyles { Always = 0, IfErrorsOccur = 1, Never = 2 };

        #region member variable for AutoRunOptions (RunMinimized)

        private bool _runMinimized;

        #endregion

        #region public property for AutoRunOptions (RunMinimized)

        public bool RunMinimized
        {
            get { return _runMinimized; }
            set { SetOptionsProperty(ref _runMinimized, value); }
        }

        #endregion

        #region member variable for AutoRunOptions (ShowProgress)

        private ShowProgressStyles _showProgress;

        #endregion

        #region public property for AutoRunOptions (ShowProgress)

        public ShowProgressStyles ShowProgress
        {
            get { return _showProgress; }
            set { SetOptionsProperty(ref _showProgress, value); }
        }

        #endregion

        #region member variable for AutoRunOptions (AutoExit)

        private bool _autoExit;

        #endregion

        #region public property for AutoRunOptions (AutoExit)

        public bool AutoExit
        {
            get { return _autoExit; }
            set { SetOptionsProperty(ref _autoExit, value); }
        }

        #endregion

        #region member variable for AutoRunOptions (AutoExitIfSucceeded)

        /// <summary>
        /// Starts true, so a new instance reports AutoExitIfSucceeded as true until it is set
        /// otherwise; the load and save methods below do not touch it.
        /// </summary>
        private bool _autoExitIfSucceeded = true;

        #endregion

        #region public property for AutoRunOptions (AutoExitIfSucceeded)

        public bool AutoExitIfSucceeded
        {
            get { return _autoExitIfSucceeded; }
            set { SetOptionsProperty(ref _autoExitIfSucceeded, value); }
        }

        #endregion

        #region member variable for AutoRunOptions (AutoRun)

        private bool _autoRun;

        #endregion

        #region public property for AutoRunOptions (AutoRun)

        public bool AutoRun
        {
            get { return _autoRun; }
            set { SetOptionsProperty(ref _autoRun, value); }
        }

        #endregion

        public void LoadAutoRunSettings()
        {
            // Autorun Settings
            if (Enum.IsDefined(typeof(ShowProgressStyles), Properties.Settings.Default.ShowProgress))
                ShowProgress = (ShowProgressStyles)Properties.Settings.Default.ShowProgress;
            else
                Properties.Settings.Default.ShowProgress = Convert.ToInt32(ShowProgress);
            AutoExit = Properties.Settings.Default.AutoExit;

            Properties.Settings.Default.Save();
        }

        public void SaveAutoRunSettings()
        {
            // Autorun Settings
            Properties.Settings.Default.ShowProgress = (int)ShowProgress;
            Properties.Settings.Default.AutoExit = AutoExit;

            Properties.Settings.Default.Save();
        }
    }
}
