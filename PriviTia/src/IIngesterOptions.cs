using prirenix.Options;

namespace PriviTia
{
    /// <summary>
    /// Option group that keeps an Ingester's settings in the user settings.
    /// </summary>
    public interface IIngesterOptions : ICoreOptions
    {
        IIngesterSettings Ingester { get; set; }

        void LoadIngesterSettings(IIngesterSettings ingester);
        void SaveIngesterSettings();
    }
}
