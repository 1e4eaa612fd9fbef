namespace PriviTia.COM
{
    public partial class MCEvents
    {
        /// <summary>
        /// Hands OnMCEvent to the player's notification event.
        /// </summary>
        private void InitializeMCEvents()
        {
            EventInstance.MJEvent += OnMCEvent;
        }
    }
}
