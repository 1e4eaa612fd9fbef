using PriviTia.COM;

namespace PriviTia
{
    /// <summary>
    /// How an Ingester ingests: its mode, type and the choices that go with them.
    /// </summary>
    public interface IIngester
    {
        bool BackupFirst { get; set; }
        IngestFile.IngestModes Mode { get; set; }
        IngestFile.IngestTypes IngestType { get; set; }
        bool StackClone { get; set; }
        bool CloneOnlyStats { get; set; }
        IngesterExceptionFields UserExceptionFields { get; }
        bool AddAsStackTop { get; set; }
        bool DeleteSource { get; set; }
        bool OverrideTypeMatching { get; set; }
    }
}
