/*
 * Holds one row of an Ingester batch: the source filename, an optional new filename, and the
 * IngestFile that Ingest or the background worker attaches while processing the row.
 */
using PriviTia.COM;
using MediaCenter;

namespace PriviTia
{
    public partial class Ingester
    {
        public class SourceItem
        {
            public IngestFile.Statuses Status
            {
                get
                {
                    // Before a run attaches an IngestFile, the row reports Unprocessed.
                    if (this.IngestFile == null) { return IngestFile.Statuses.Unprocessed; }
                    else { return this.IngestFile.Status; }
                }
            }
            
            
            public string SourceFilename
            {
                get
                {
                    return this._sourceFilename;
                }
                set
                {
                    this._sourceFilename = value;
                }
            }

            public IMJFileAutomation SourceFile
            {
                get
                {
                    // Asks MCCore for the file on each read instead of storing it; the batch reads
                    // it once per row to set IngestFile.OldFile.
                    return COM.MCCore.Instance.GetFile(this.SourceFilename);
                }
            }

            public string NewFilename
            {
                get
                {
                    return this._newFilename;
                }
                set
                {
                    this._newFilename = value;
                }
            }

            public COM.IngestFile IngestFile
            {
                get
                {
                    return this._ingestFile;
                }
                set
                {
                    this._ingestFile = value;
                }
            }

            #region Fields
            private string _sourceFilename;
            private string _newFilename;
            private PriviTia.COM.IngestFile _ingestFile;
            #endregion
        }
    }
}
