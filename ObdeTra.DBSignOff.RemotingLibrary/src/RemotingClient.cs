/*
 * Connects a client to the server's DataProxy and holds what that connection needs.
 * RegisterClientChannel registers a channel, wraps the remote object in CredentialProxy, and makes
 * the first remote call, which is where the server signs the user in. The user, server and service
 * names are stored only after that call succeeds. The server's broadcasts arrive at NotifySink,
 * which raises ServerMessageReceived through OnServerMessageReceived. CloseConnection
 * unsubscribes, signs out, unregisters the channel and raises ChannelClosed.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization.Formatters;
using ObdeTra.DBSignOff.ScriptWarehouse;

namespace ObdeTra.DBSignOff.RemotingLibrary
{
    /// <summary>
    /// A client's connection to the server's DataProxy. Every call made through
    /// RemoteDataProxy carries this client's security token and credentials; the server signs
    /// the call in or refuses it.
    /// </summary>
    public class RemotingClient
    {
        private IChannel channel;
        private DataProxy remoteDataProxy;
        private NotifySink notifySink;
        private string userName;
        private string serverName;
        private string serviceName;
        private AuthenticationDS.RolesRow userRole;

        public event EventHandler ServerMessageReceived;
        public event EventHandler ChannelClosed;

        public DataProxy RemoteDataProxy
        {
            get { return this.remoteDataProxy; }
        }

        public string UserName
        {
            get { return this.userName; }
        }

        public AuthenticationDS.RolesRow UserRole
        {
            get { return this.userRole; }
        }

        public string ServerName
        {
            get { return this.serverName; }
        }

        public string ServiceName
        {
            get { return this.serviceName; }
        }

        /// <summary>
        /// Opens a channel of the given protocol, connects to serviceName on serverName (IPC:
        /// the server's ipcPortName) and signs the user in. Broadcasts come back over the same
        /// channel (IPC: on ipcCallbackPortName). A refused sign-in closes the channel again and
        /// throws CredentialSinkException.
        /// </summary>
        public void RegisterClientChannel(string ipcPortName, string ipcCallbackPortName, ConnectionSettings.Protocol protocol, int port, string serverName, string serviceName, bool encrypted, string userName, string password)
        {
            BinaryServerFormatterSinkProvider callbackFormatter = new BinaryServerFormatterSinkProvider();
            // Full filtering lets the server's calls into NotifySink be deserialized on this
            // channel.
            callbackFormatter.TypeFilterLevel = TypeFilterLevel.Full;
            Hashtable properties = new Hashtable();
            // A fresh GUID in the name lets this client register its channel even when another
            // channel is already registered in the process.
            properties["name"] = "client-" + Guid.NewGuid().ToString();
            string url;
            switch (protocol)
            {
                case ConnectionSettings.Protocol.Ipc:
                    properties["portName"] = ipcCallbackPortName;
                    this.channel = new IpcChannel(properties, null, callbackFormatter);
                    url = string.Format("ipc://{0}/{1}", ipcPortName, serviceName);
                    break;
                case ConnectionSettings.Protocol.Http:
                    // Port 0 lets the system pick any free port for the callbacks.
                    properties["port"] = 0;
                    this.channel = new HttpChannel(properties, ResponseBufferSinkProvider.CreateHttpClientSinks(), callbackFormatter);
                    url = string.Format("http://{0}:{1}/{2}", serverName, port, serviceName);
                    break;
                default:
                    properties["port"] = 0;
                    // Encryption is offered only for TCP; the IPC and HTTP branches ignore the
                    // encrypted flag.
                    properties["secure"] = encrypted;
                    this.channel = new TcpChannel(properties, null, callbackFormatter);
                    url = string.Format("tcp://{0}:{1}/{2}", serverName, port, serviceName);
                    break;
            }
            ChannelServices.RegisterChannel(this.channel, false);

            // GetObject only builds a proxy for the URL; nothing reaches the server until the
            // first call below.
            DataProxy server = (DataProxy)Activator.GetObject(typeof(DataProxy), url);
            // A new GUID per connection becomes the security token that the server keeps in its
            // credential list for this client.
            this.remoteDataProxy = (DataProxy)new CredentialProxy(server, Guid.NewGuid().ToString(), new TokenCredential(userName, password)).GetTransparentProxy();
            try
            {
                // This is the first remote call, so a refused sign-in surfaces here as
                // CredentialSinkException.
                this.userRole = this.FindUserRole(userName);
                this.notifySink = new NotifySink(this);
                // Subscribing hands the server a delegate to this client's NotifySink, which it
                // calls back over this client's channel.
                this.remoteDataProxy.Notify += new NotifyCallback(this.notifySink.OnNotify);
            }
            catch (Exception)
            {
                // On failure the channel is removed again so a later attempt can register a new
                // one. The fields stay unset, and the exception goes to the caller.
                ChannelServices.UnregisterChannel(this.channel);
                this.channel = null;
                this.remoteDataProxy = null;
                throw;
            }
            this.userName = userName;
            this.serverName = serverName;
            this.serviceName = serviceName;
        }

        // The first call signs the user in. The built-in administrator is not in the users table.
        private AuthenticationDS.RolesRow FindUserRole(string userName)
        {
            AuthenticationDS.UsersRow[] users = this.remoteDataProxy.GetUsers().FindByUserName(userName, false, false);
            // No matching row means the built-in administrator, so it gets the Admin role. With no
            // users row and no admin, the call above would already have been refused.
            int roleID = users.Length > 0 ? users[0].RoleID : (int)AuthenticationDS.UserRoles.Admin;
            return this.remoteDataProxy.GetUserRoles().FindByRoleID(roleID);
        }

        /// <summary>
        /// Signs out, stops listening for broadcasts and closes the channel.
        /// </summary>
        public void CloseConnection()
        {
            // A null channel means no open connection, so a second call, or a call after a failed
            // connect, does nothing and raises no event.
            if (this.channel == null)
            {
                return;
            }
            try
            {
                this.remoteDataProxy.Notify -= new NotifyCallback(this.notifySink.OnNotify);
                // Unsubscribing first stops broadcasts from arriving while the client signs out.
                this.remoteDataProxy.Logout();
            }
            catch (Exception)
            {
                // the server may already be gone; the channel is closed all the same
            }
            // This runs even when the server could not be reached, so the local channel is always
            // released.
            ChannelServices.UnregisterChannel(this.channel);
            this.channel = null;
            this.remoteDataProxy = null;
            if (this.ChannelClosed != null)
            {
                this.ChannelClosed(this, EventArgs.Empty);
            }
        }

        internal void OnServerMessageReceived(NotifySinkEventArg message)
        {
            if (this.ServerMessageReceived != null)
            {
                this.ServerMessageReceived(this, message);
            }
        }

        /// <summary>
        /// Puts the client's token and credentials in the call context of every call it passes
        /// on to the server's DataProxy.
        /// </summary>
        private class CredentialProxy : RealProxy
        {
            /// <summary>
            /// The plain remote proxy from Activator.GetObject; calls are forwarded to it.
            /// </summary>
            private DataProxy server;
            private string securityToken;
            private TokenCredential credential;

            public CredentialProxy(DataProxy server, string securityToken, TokenCredential credential)
                : base(typeof(DataProxy))
            {
                this.server = server;
                this.securityToken = securityToken;
                this.credential = credential;
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                // Logical call context data travels with the remote call, which is how
                // CredentialSink on the server reads the token and credential.
                CallContext.LogicalSetData(DataProxy.CONTEXT_DATA_SECURITY_TOKEN, this.securityToken);
                CallContext.LogicalSetData(TokenCredential.CONTEXT_DATA_CREDENTIAL, this.credential);
                try
                {
                    object[] args = call.Args;
                    // The args array is passed and returned so ref and out parameters come back to
                    // the caller.
                    object result = call.MethodBase.Invoke(this.server, args);
                    return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException e)
                {
                    // Reflection wraps the server's exception; unwrapping it lets the caller catch
                    // the server's exception itself, such as CredentialSinkException.
                    return new ReturnMessage(e.InnerException, call);
                }
                finally
                {
                    // Freeing the slots keeps the credentials from riding along on other remote
                    // calls made later from the same thread.
                    CallContext.FreeNamedDataSlot(DataProxy.CONTEXT_DATA_SECURITY_TOKEN);
                    CallContext.FreeNamedDataSlot(TokenCredential.CONTEXT_DATA_CREDENTIAL);
                }
            }
        }
    }
}
