namespace PriviTia
{
    /// <summary>
    /// A panel showing the settings of one ingest mode (or all of them) for an Ingester.
    /// </summary>
    public interface IIngesterModePanel
    {
        Ingester Ingester { get; set; }
        string PanelTitleText { get; set; }
        bool Visible { get; set; }
        bool Enabled { get; set; }
    }
}
