namespace ObdeTra.DBSignOff.RemotingLibrary
{
    public static class ConnectionSettings
    {
        /// <summary>
        /// The channel a client reaches the server over; stored as its integer value in the
        /// client settings.
        /// </summary>
        public enum Protocol
        {
            Ipc,
            Http,
            Tcp
        }
    }
}
