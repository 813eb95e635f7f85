using System;

namespace ObdeTra.DBSignOff.RemotingLibrary
{
    /// <summary>
    /// What the server calls on each client subscribed to DataProxy.Notify.
    /// </summary>
    public delegate void NotifyCallback(string message);

    public class NotifySinkEventArg : EventArgs
    {
        private string message;

        public NotifySinkEventArg(string message)
        {
            this.message = message;
        }

        public string Message
        {
            get { return this.message; }
        }
    }

    /// <summary>
    /// The client's end of the broadcasts: the server calls OnNotify back over the client's
    /// own channel, and the client raises ServerMessageReceived.
    /// </summary>
    public class NotifySink : MarshalByRefObject
    {
        private RemotingClient client;

        public NotifySink(RemotingClient client)
        {
            this.client = client;
        }

        public void OnNotify(string message)
        {
            this.client.OnServerMessageReceived(new NotifySinkEventArg(message));
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
