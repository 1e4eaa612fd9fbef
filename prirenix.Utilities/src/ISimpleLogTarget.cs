/*
 * Contract for a log output that can be switched on and off.
 */
namespace prirenix.Utilities
{
    public interface ISimpleLogTarget
    {
        bool LoggerActivated { get; }

        void ActivateLogger();

        void DeactivateLogger();

    }
}
