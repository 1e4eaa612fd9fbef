namespace PriviTia
{
    /// <summary>
    /// The settings an Ingester is run with: how it ingests, and what from and to.
    /// </summary>
    public interface IIngesterSettings : IIngester
    {
        Ingester.SourceTypes SourceType { get; set; }
        string SourceString { get; set; }
        string NewString { get; set; }
        string NewExtension { get; set; }
    }
}
