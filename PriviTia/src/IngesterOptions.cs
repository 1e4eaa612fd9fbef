/*
 * Bridges the ingester settings model and the application's saved settings store.
 * LoadIngesterSettings attaches a model and copies stored values into it. Where a stored enum
 * value is undefined, it writes the model's own value back to the store instead.
 * SaveIngesterSettings copies every model value into the store and saves it to disk, so it needs
 * LoadIngesterSettings or the Ingester setter to run first.
 */
using System;
using System.Linq;
using prirenix.Options;

namespace PriviTia
{
    public class IngesterOptions : CoreOptions, IIngesterOptions
    {
        /// <summary>
        /// The Ingester Model
        /// </summary>
        private IIngesterSettings _ingesterSettings;
        public IIngesterSettings Ingester
        {
            get { return _ingesterSettings; }
            set { SetOptionsProperty(ref _ingesterSettings, value, "Ingester"); }
        }


        /// <summary>
        /// Loads settings from the settings store and sets defaults if needed.
        /// This can be used to reset the settings to the previous state.
        /// </summary>
        public void LoadIngesterSettings(IIngesterSettings ingester)
        {
            this.Ingester = ingester;

            // BackupFirst is not read from the store: each load resets it to false, even though
            // SaveIngesterSettings stores it. A null argument fails here with a
            // NullReferenceException, because the property was just set to it.
            this.Ingester.BackupFirst = false;

            // Stored enums are ints, and only a value that names a defined member is applied.
            // Otherwise the model keeps its current mode, and its int replaces the bad stored
            // value. That correction reaches disk only on the next Save call. For example, a
            // stored 99 with no matching member leaves Mode unchanged and rewrites the store with
            // Mode's int.
            if (Enum.IsDefined(typeof (COM.IngestFile.IngestModes), Properties.Settings.Default.IngestMode))
            {
                Ingester.Mode = (COM.IngestFile.IngestModes) Properties.Settings.Default.IngestMode;
            }
            else
            {
                Properties.Settings.Default.IngestMode = Convert.ToInt32(Ingester.Mode);
            }

            if (Enum.IsDefined(typeof (COM.IngestFile.IngestTypes), Properties.Settings.Default.IngestType))
            {
                Ingester.IngestType = (COM.IngestFile.IngestTypes) Properties.Settings.Default.IngestType;
            }
            else
            {
                Properties.Settings.Default.IngestType = Convert.ToInt32(Ingester.IngestType);
            }

            Ingester.StackClone = Properties.Settings.Default.StackClone;

            Ingester.CloneOnlyStats = Properties.Settings.Default.CloneOnlyStats;

            Ingester.AddAsStackTop = Properties.Settings.Default.AddAsStackTop;

            Ingester.DeleteSource = Properties.Settings.Default.DeleteSource;

            if (Enum.IsDefined(typeof (Ingester.SourceTypes), Properties.Settings.Default.SourceType))
            {
                Ingester.SourceType = (Ingester.SourceTypes) Properties.Settings.Default.SourceType;
            }
            else
            {
                Properties.Settings.Default.SourceType = Convert.ToInt32(Ingester.SourceType);
            }

            // Any exception while reading the stored extension keeps the model's extension and
            // copies it into the store.
            try
            {
                Ingester.NewExtension = Properties.Settings.Default.NewExtension;
            }
            catch
            {
                Properties.Settings.Default.NewExtension = Ingester.NewExtension;
            }
        }

        /// <summary>
        /// Saves the settings of the Ingester model to the settings store.
        /// </summary>
        public void SaveIngesterSettings()
        {
            if (Ingester == null)
                throw new InvalidOperationException("Instance Not Intialized: You must call LoadIngesterSettings() or manually set the Ingester property before this method can be used.");

            Properties.Settings.Default.BackupFirst = Ingester.BackupFirst;
            Properties.Settings.Default.IngestMode = (int) Ingester.Mode;
            Properties.Settings.Default.IngestType = (int)Ingester.IngestType;
            Properties.Settings.Default.StackClone = Ingester.StackClone;
            Properties.Settings.Default.CloneOnlyStats = Ingester.CloneOnlyStats;
            Properties.Settings.Default.AddAsStackTop = Ingester.AddAsStackTop;
            Properties.Settings.Default.DeleteSource = Ingester.DeleteSource;
            Properties.Settings.Default.SourceType = (int)Ingester.SourceType;

            // A null or empty extension is stored as an empty string, so the store never holds
            // null for it.
            if (!string.IsNullOrEmpty(Ingester.NewExtension))
            {
                Properties.Settings.Default.NewExtension = Ingester.NewExtension;
            }
            else
            {
                Properties.Settings.Default.NewExtension = string.Empty;
            }
            // Saves every assignment above to disk, including any corrections written to the store
            // during LoadIngesterSettings.
            Properties.Settings.Default.Save();
        }
    }
}
