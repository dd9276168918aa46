namespace DaldaVia.Common
{
    /// <summary>
    ///     Receiver for weak event manager
    /// </summary>
    public interface IWeakEventListener
    {
        /// <summary>
        ///     Handles event from weak event manager
        /// </summary>
        /// <param name="managerType">Type of manager</param>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event arguments</param>
        /// <returns>true, if event was calidated and handled</returns>
        bool ReceiveWeakEvent(System.Type managerType, object sender, System.EventArgs e);
    }
}
